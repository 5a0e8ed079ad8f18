/*
 * Stand-in for Xamarin.Mac: Security's Authorization. ExecuteWithPrivileges does nothing here
 * (no privileged helper exists off macOS) and reports success.
 */
using System;

namespace Security
{
    /// <summary>Authorization options.</summary>
    [Flags]
    public enum AuthorizationFlags { Defaults = 0, InteractionAllowed = 1, ExtendRights = 2, PreAuthorize = 16 }

    /// <summary>An authorization (inert).</summary>
    public class Authorization : IDisposable
    {
        /// <summary>Creates an authorization.</summary>
        public static Authorization Create(AuthorizationFlags flags) { return new Authorization(); }
        /// <summary>Would run a tool as root; does nothing here and returns 0.</summary>
        public int ExecuteWithPrivileges(string pathToTool, AuthorizationFlags flags, string[] args) { return 0; }
        /// <summary>Releases nothing.</summary>
        public void Dispose() { }
    }
}
