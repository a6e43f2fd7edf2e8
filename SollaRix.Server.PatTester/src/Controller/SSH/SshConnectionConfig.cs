/*
 * Immutable record holding one device's SSH target address and password credentials.
 */
using System;

namespace SollaRix.Server.PatTester.Controller.SSH;

/// <summary>
/// Port defaults to 22; equality compares all five values.
/// </summary>
public record SshConnectionConfig(Guid DeviceId, string Host, string UserName, string Password, int Port = 22);
