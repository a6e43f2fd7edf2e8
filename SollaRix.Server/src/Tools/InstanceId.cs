namespace SollaRix.Server.Tools;

/// <summary>
/// InstanceId (Device-Id and own Service-Id
/// </summary>
public class InstanceId
{
    /// <summary>
    /// Initializing InstanceId
    /// </summary>
    /// <param name="deviceId"></param>
    /// <param name="swaggerServiceId"></param>
    public InstanceId(Guid deviceId, Guid swaggerServiceId)
    {
        DeviceId = deviceId;
        SwaggerServiceId = swaggerServiceId;
    }

    /// <summary>
    /// Device-Id
    /// </summary>
    public Guid DeviceId { get; }
    
    /// <summary>
    /// Swagger Service Id
    /// </summary>
    public Guid SwaggerServiceId { get; }
}
