// Stand-in for Havit.Blazor: registers the services the components need.
using Microsoft.Extensions.DependencyInjection;

namespace Havit.Blazor.Components.Web;

public static class ServiceCollectionExtensions
{
	public static IServiceCollection AddHxMessenger(this IServiceCollection services) => services.AddScoped<IHxMessengerService, HxMessengerService>();
}
