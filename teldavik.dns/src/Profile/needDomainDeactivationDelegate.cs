/*
 * Callback type taking a domain, an IP network and a DnsConfigManager, returning Boolean.
 */
using System;
using teldavik.dns.Config;
namespace teldavik.dns.Profile
{
    public delegate Boolean needDomainDeactivationDelegate(String domainToDeactivate, String ipNetworkToDeactivate, DnsConfigManager dnsConfigManager);
}
