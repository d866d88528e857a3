// Stand-in for the destination archive (IV4): the client's config section `imagevault.client`.
// <imagevault.client storePath="store"><authentication><sdkIdentity key=".." secret=".." /><identityProvider address="" /></authentication></imagevault.client>
using System.Configuration;
using System.IO;

namespace ImageVault.Client.Configuration
{
    public class ClientConfigurationSection : ConfigurationSection
    {
        [ConfigurationProperty("authentication")]
        public AuthenticationElement Authentication
        {
            get { return (AuthenticationElement)this["authentication"]; }
        }

        /// <summary>Folder of the stand-in's store; a relative path is taken from the config file's folder.</summary>
        [ConfigurationProperty("storePath", IsRequired = true)]
        public string StorePath
        {
            get { return (string)this["storePath"]; }
        }

        public string StoreDirectory
        {
            get
            {
                var source = ElementInformation.Source;
                // Mono leaves the section's source empty but gives the attribute's.
                if (string.IsNullOrEmpty(source))
                    source = ElementInformation.Properties["storePath"].Source;
                var baseDir = string.IsNullOrEmpty(source) ? Directory.GetCurrentDirectory() : Path.GetDirectoryName(Path.GetFullPath(source));
                return Path.GetFullPath(Path.Combine(baseDir, StorePath));
            }
        }
    }

    public class AuthenticationElement : ConfigurationElement
    {
        [ConfigurationProperty("sdkIdentity")]
        public SdkIdentityElement SdkIdentity
        {
            get { return (SdkIdentityElement)this["sdkIdentity"]; }
        }

        [ConfigurationProperty("identityProvider")]
        public IdentityProviderElement IdentityProvider
        {
            get { return (IdentityProviderElement)this["identityProvider"]; }
        }
    }

    public class SdkIdentityElement : ConfigurationElement
    {
        [ConfigurationProperty("key", DefaultValue = "")]
        public string Key
        {
            get { return (string)this["key"]; }
        }

        [ConfigurationProperty("secret", DefaultValue = "")]
        public string Secret
        {
            get { return (string)this["secret"]; }
        }
    }

    public class IdentityProviderElement : ConfigurationElement
    {
        [ConfigurationProperty("address", DefaultValue = "")]
        public string Address
        {
            get { return (string)this["address"]; }
        }
    }
}
