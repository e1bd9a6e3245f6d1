// Stand-in for the Firebase SDK's app (Firebase, Firebase.Unity.Editor): the dependency check always
// answers Available; SetEditorDatabaseUrl keeps the realtime database's URL for Firebase.Database.
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus { Available }

    public class FirebaseApp
    {
        public static FirebaseApp DefaultInstance = new FirebaseApp();

        internal string databaseUrl;

        public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
        {
            return Task.FromResult(DependencyStatus.Available);
        }
    }
}

namespace Firebase.Unity.Editor
{
    public static class FirebaseEditorExtensions
    {
        public static void SetEditorDatabaseUrl(this FirebaseApp app, string url)
        {
            app.databaseUrl = url;
        }
    }
}
