/*
 * Holds MongoDB connection values (server, port, user, password and database name) plus a
 * DontAddAdminUser flag.
 */
namespace SollaRix.Server.Settings
{
    public class MongoDbSettings
    {
        public string Server { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
        public int Port { get; set; }
        public string DatabaseName { get; set; }
        public bool DontAddAdminUser { get; set; }
    }

}
