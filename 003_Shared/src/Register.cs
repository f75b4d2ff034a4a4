/*
 * Registers PasswordService as a singleton IPasswordService, so one instance serves the whole
 * container. It keeps no per-call state in fields.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.DependencyInjection;
using Shared.Interfaces;
using Shared.Services;

namespace Shared;

[SuppressMessage("ReSharper", "MemberCanBePrivate.Global", Justification = "Used in entry assemblies")]
public static class Register
{
    public static IServiceCollection AddPasswordService(this IServiceCollection s)
    {
        s.AddSingleton<IPasswordService, PasswordService>();
        return s;
    }
}
