/*
 * Loads a configuration file from a path and reads ImageVault client settings from it. Version 4
 * settings come from the imagevault.client section, and version 3 settings from the imageVault
 * section inside the se.meridium.epiServer.extensions group. Setting Path triggers the load, and
 * the other properties read what it found, returning empty strings when their section is missing.
 * A file may hold either section or both.
 */
using System;
using ImageVault.Client.Configuration;

namespace MigrationUI.Data
{
    public class ConfigurationHelper
    {
        string _path;
        System.Configuration.Configuration _webConfigIv3 = null;
        System.Configuration.Configuration _webConfigIv4 = null;

        ImageStoreNET.Classes.Data.ImageVaultConfigurationSection _iv3Config = null;
        ClientConfigurationSection _iv4Config = null;
        bool _hasIdp = false;

        /// <summary>
        /// Setting Path clears both sections, their configs and HasIdp, and reloads them unless the
        /// value is empty. A file with neither section throws.
        /// </summary>
        public string Path
        {
            get { return _path; }
            set
            {
                _path = value;
                _webConfigIv3 = null;
                _webConfigIv4 = null;
                _hasIdp = false;
                _iv3Config = null;
                _iv4Config = null;
                // Path keeps its new value even when InitConfiguration throws, while the sections
                // stay cleared.
                if(_path != String.Empty)
                    InitConfiguration();
            }
        }

        public ImageStoreNET.Classes.Data.ImageVaultConfigurationSection Iv3ClientConfigSection
        {
            get { return _iv3Config; }
        }

        public ClientConfigurationSection Iv4ClientConfigSection
        {
            get { return _iv4Config; }
        }
        
        [System.Xml.Serialization.XmlIgnore]
        public string EPiConnectionString
        {
            get
            {
                // Returns the first connection string that the destination config file itself
                // holds, as text, or an empty string when there is none. Those inherited from the
                // machine's config are skipped.
                if (_webConfigIv4 != null && _webConfigIv4.ConnectionStrings != null)
                {
                    foreach (System.Configuration.ConnectionStringSettings connectionString in _webConfigIv4.ConnectionStrings.ConnectionStrings)
                    {
                        if (connectionString.ElementInformation.IsPresent)
                            return connectionString.ToString();
                    }
                }

                return "";
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public string Iv3ConnectionString
        {
            // Returns an empty string when no ImageVault 3 section was found.
            get { return _iv3Config == null ? "" : _iv3Config.ImageVaultConnStr; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public string Iv4User
        {
            // The user and password are the SDK identity's key and secret from the ImageVault 4
            // authentication settings.
            get { return _iv4Config == null ? "" : _iv4Config.Authentication.SdkIdentity.Key; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public string Iv4Password
        {
            get { return _iv4Config == null ? "" : _iv4Config.Authentication.SdkIdentity.Secret; }
        }

        /// <summary>
        /// HasIdp can also be set directly, but the next Path assignment resets it and recomputes
        /// it from the file.
        /// </summary>
        public bool HasIdp
        {
            get { return _hasIdp; }
            set { _hasIdp = value; }
        }


        private void InitConfiguration()
        {
            // The file is opened as a standalone exe configuration with user level None, so no
            // per-user configuration is merged in.
            var map = new System.Configuration.ExeConfigurationFileMap {ExeConfigFilename = Path};
            var config = System.Configuration.ConfigurationManager.OpenMappedExeConfiguration(map, System.Configuration.ConfigurationUserLevel.None);

            _iv4Config = config.GetSection("imagevault.client") as ClientConfigurationSection;
            var sectionGroup = config.GetSectionGroup("se.meridium.epiServer.extensions");

            if (_iv4Config != null)
            {
                _webConfigIv4 = config;
                // HasIdp is true when the identity provider address in the authentication settings
                // is non-empty.
                _hasIdp = !String.IsNullOrEmpty(_iv4Config.Authentication.IdentityProvider.Address);
            }

            if (sectionGroup != null)
            {
                _iv3Config = sectionGroup.Sections["imageVault"] as ImageStoreNET.Classes.Data.ImageVaultConfigurationSection;
                _webConfigIv3 = config;
                // The loaded configuration is also assigned to a static property of the EPiServer
                // framework section, so it affects the whole process and not just this helper.
                EPiServer.Framework.Configuration.EPiServerFrameworkSection.ConfigurationInstance = config;
            }


            // The load fails only when neither section is present; a file with just one of them is
            // accepted.
            if (_iv4Config == null && _iv3Config == null)
            { 
                throw new ApplicationException("ConfigurationHelper: The path did not contain any ImageVault 3 or 4 configuration!");            
            }
        }
    }
}
