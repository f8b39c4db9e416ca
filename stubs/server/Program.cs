// Stand-in for the company's REST server (NOT the real server). Run with
//   dotnet run --project stubs/server [-- --port 5123] [--donnees other.json]
// It listens on 127.0.0.1:1029 by default; the port can also be set with the environment
// variable MELRIREL_SERVEUR_PORT. Point the app at it with http_proxy=http://127.0.0.1:1029.

using MELRIREL.Serveur;

IConfiguration reglages = new ConfigurationBuilder()
    .AddEnvironmentVariables("MELRIREL_SERVEUR_")
    .AddCommandLine(args)
    .Build();

int port = int.TryParse(reglages["port"], out int portDemande) ? portDemande : 1029;
WebApplication app = ServeurSociete.Creer(port, reglages["donnees"]);
app.Run();
