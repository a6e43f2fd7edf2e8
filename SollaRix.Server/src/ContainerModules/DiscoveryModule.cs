/*
 * Registers the SSDP discovery services: a shared collection of discovered devices, a persisted
 * InstanceId, the SsdpRootDevice that describes this server, its XML description document and a
 * publisher. These resolve in a chain: the root device takes its Uuid from InstanceId, and the
 * description document is rendered from that single root device.
 */
using Autofac;
using SollaRix.Server.Contract.Infrastructure.Tools;
using SollaRix.Server.Tools;
using Newtonsoft.Json;
using Rssdp;
using System;
using System.Xml;
using Microsoft.Extensions.Logging;
using System.IO;
using System.Net;

namespace SollaRix.Server.ContainerModules;

public class DiscoveryModule : Module
{
    protected override void Load(ContainerBuilder builder)
    {
        // Instances
        builder.RegisterType<SollaRix.Server.Devices.DiscoveredDevicesCollection>().AsImplementedInterfaces().SingleInstance();

        builder.Register(item =>
        {
            var logger = item.Resolve<ILogger<DiscoveryModule>>();

            // The id file lives under the user's ApplicationData folder so the same ids survive
            // restarts. On first start the freshly generated Guids are written there.
            var basePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SollaRix-Server");
            var filePath = Path.Combine(basePath, "instanceId.json");
            var instanceIDDtoDefault = new InstanceId(Guid.NewGuid(), Guid.NewGuid());

            if (!Directory.Exists(basePath))
            {
                Directory.CreateDirectory(basePath);
            }

            if (File.Exists(filePath))
            {
                logger.LogInformation("DeSerialising SSDP-InstanceId from File {FilePath}", filePath);
                var serialisedString = File.ReadAllText(filePath);
                // Read and JSON errors propagate out of resolution. If the file deserialises to
                // null, the fresh Guids are used but not saved, so the id changes on each start
                // until the file is replaced.
                InstanceId? test = JsonConvert.DeserializeObject<InstanceId>(serialisedString);
                if (test != null)
                    instanceIDDtoDefault = test;

            }
            else
            {
                logger.LogInformation("Creating new SSDP-InstanceId in File {FilePath}", filePath);
                File.WriteAllText(filePath, JsonConvert.SerializeObject(instanceIDDtoDefault));
            }

            return instanceIDDtoDefault;
        }).SingleInstance();


        builder.Register(item => {
            var version = item.Resolve<IVersionNumber>();
            var instanceId = item.Resolve<InstanceId>();

            var device = new SsdpRootDevice
            {
                CacheLifetime = TimeSpan.FromMinutes(30), //How long SSDP clients can cache this info.
            };

            device.Manufacturer = "Example Instruments Ltd";
            device.DeviceType = "SollaRix-Server";
            device.FriendlyName = "SollaRix Server";
            device.ModelName = "SollaRix-Server";
            device.ModelDescription = "SollaRix-Server";
            // Only the major part of the version number is advertised.
            device.DeviceVersion = version.GetVersionNumber().Major;
            device.Uuid = instanceId.DeviceId.ToString();
            device.ManufacturerUrl = new Uri("http://manufacturer.example");
            // Location sends SSDP clients to the description endpoint on port 4711 of this host
            // name.
            device.Location = new Uri("http://" + Dns.GetHostName() + ":4711/api/ssdp");
            device.PresentationUrl = new Uri("http://" + Dns.GetHostName() + ":4711/swagger");
            return device;
        }).SingleInstance();

        // Because both this registration and the root device are SingleInstance, the document is
        // built once.
        builder.Register(item => {
            var device = item.Resolve<SsdpRootDevice>();
            var document = new XmlDocument();
            document.LoadXml(device.ToDescriptionDocument());
            return document;
         }).Named<XmlDocument>("SsdpDocument").SingleInstance();


        // Without SingleInstance, each resolve creates a new publisher.
        builder.Register(_ => new SsdpDevicePublisher(  )
        {
            StandardsMode = SsdpStandardsMode.Relaxed
        });
    }
}
