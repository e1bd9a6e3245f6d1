// Stand-in for the game's server, run on its own: listens on 127.0.0.1 at GAME_SERVER_PORT (default 5080).
string url = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("GAME_SERVER_PORT") ?? "5080");
Console.WriteLine("Game server stand-in: " + url);
GameServer.Create(url).Run();
