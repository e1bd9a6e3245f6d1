// Stand-in for the Firebase realtime database (Firebase.Database). The database is the server's:
// raw JSON is read (GET) and written (PUT) at <database URL><path>, over HTTP. ValueChanged raises the
// current value on the frame loop when its first handler is attached, then polls every 0.5 s of game
// time and raises again whenever the raw JSON changed (so another device's write reaches this one).
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Database
{
    public class FirebaseDatabase
    {
        public static FirebaseDatabase DefaultInstance = new FirebaseDatabase();

        public DatabaseReference RootReference
        {
            get { return new DatabaseReference(""); }
        }
    }

    public class DataSnapshot
    {
        private string json;

        internal DataSnapshot(string json)
        {
            this.json = json == null || json.Trim() == "null" ? null : json.Trim();
        }

        /// <summary>
        /// Null for an empty node.
        /// </summary>
        public string GetRawJsonValue()
        {
            return json;
        }
    }

    public class DatabaseError
    {
        public string Message;
    }

    public class ValueChangedEventArgs : EventArgs
    {
        public DataSnapshot Snapshot;
        public DatabaseError DatabaseError;
    }

    public class DatabaseReference
    {
        private static HttpClient http = new HttpClient();

        private string path;
        private EventHandler<ValueChangedEventArgs> valueChanged;
        private string lastJson;
        private bool raised;

        internal DatabaseReference(string path)
        {
            this.path = path;
        }

        private string Url
        {
            get { return FirebaseApp.DefaultInstance.databaseUrl.TrimEnd('/') + "/" + path; }
        }

        public DatabaseReference Child(string childPath)
        {
            return new DatabaseReference((path + "/" + childPath.Trim('/')).Trim('/'));
        }

        public Task<DataSnapshot> GetValueAsync()
        {
            Task<DataSnapshot> task = Read();
            Engine.Track(task);
            return task;
        }

        private async Task<DataSnapshot> Read()
        {
            return new DataSnapshot(await http.GetStringAsync(Url).ConfigureAwait(false));
        }

        public Task SetRawJsonValueAsync(string json)
        {
            Task task = Write(json);
            Engine.Track(task);
            return task;
        }

        private async Task Write(string json)
        {
            HttpResponseMessage response = await http.PutAsync(Url, new StringContent(json, Encoding.UTF8, "application/json")).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
        }

        public event EventHandler<ValueChangedEventArgs> ValueChanged
        {
            add
            {
                bool first = valueChanged == null;
                valueChanged += value;
                if (first) Engine.Track(Poll());
            }
            remove { valueChanged -= value; }
        }

        /// <summary>
        /// Reads the node, then on the frame loop raises ValueChanged if this is the first value or
        /// it changed, and schedules the next read. A failed read is skipped.
        /// </summary>
        private async Task Poll()
        {
            string json = null;
            bool ok = true;
            try { json = (await Read().ConfigureAwait(false)).GetRawJsonValue(); }
            catch (Exception e) { ok = false; Debug.Log("Firebase stand-in: read failed: " + e.Message); }
            Engine.Post(() => {
                if (valueChanged == null) return;
                if (ok && (!raised || json != lastJson))
                {
                    raised = true;
                    lastJson = json;
                    valueChanged(this, new ValueChangedEventArgs { Snapshot = new DataSnapshot(json) });
                }
                Engine.Schedule(0.5f, () => Engine.Track(Poll()));
            });
        }
    }
}
