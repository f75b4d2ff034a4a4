/*
 * Registers SystemInfo as a singleton, so the fingerprint is computed once per provider.
 */
using Microsoft.Extensions.DependencyInjection;

namespace Common;

public static class Register
{
    public static IServiceCollection AddCommonServices(this IServiceCollection s)
    {
        s.AddSingleton<SystemInfo>();
        return s;
    }
}
