/*
 * Registers the connection and transaction factories with Autofac as shared single instances. It
 * also offers a startup helper that creates the configured database when it is missing. The helper
 * connects to the built-in postgres database, checks pg_database with a parameterized query, and
 * runs CREATE DATABASE only when no match exists.
 */
using System.Linq;
using Autofac;
using Dapper;
using SollaRix.Server.Settings;
using Microsoft.Extensions.Logging;
using Npgsql;

namespace SollaRix.Server.Configurations.Postgres;

public static class PostgresRegistrations
{
    public static void RegisterPostgresComponents(this ContainerBuilder builder)
    {
        builder
            .RegisterType<ConnectionFactory>()
            .AsImplementedInterfaces()
            .SingleInstance()
            ;


        // SingleInstance matters here, because TransactionFactory keeps migration state in fields
        // that must guard every transaction in the app.
        builder
            .RegisterType<TransactionFactory>()
            .AsImplementedInterfaces()
            .SingleInstance()
            ;
    }

    public static void CreateDbIfNotExists(PostgresSettings postgresSettings, ILogger logger)
    {
        // Dapper binds @Database from the Database property of the settings object.
        var selectDbCount = $"SELECT exists(select datname FROM pg_catalog.pg_database where datname = @Database)";

        // This connects to the postgres database because the target database may not exist yet.
        using var connection = new NpgsqlConnection($"Host={postgresSettings.Host};" +
                                  $"Port={postgresSettings.Port};" +
                                  $"Database=postgres;" +
                                  $"Username={postgresSettings.Username};" +
                                  $"Password={postgresSettings.Password};" +
                                  $"CommandTimeout={postgresSettings.CommandTimeout}");

        var databaseExists = connection.Query<bool>(selectDbCount, postgresSettings).FirstOrDefault();

        // FirstOrDefault would also give false if no row came back, which leads to creation.
        if (databaseExists == false)
        {
            logger.LogInformation("creating database {Database}", postgresSettings.Database);
            // A database name can't be a bound parameter, so it is quoted as an identifier with
            // inner double quotes doubled; for example my"db becomes "my""db".
            connection.Execute("create database \"" + postgresSettings.Database?.Replace("\"", "\"\"") + "\"");
        }
    }
}
