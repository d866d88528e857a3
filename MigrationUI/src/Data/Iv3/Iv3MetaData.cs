/*
 * A standalone copy of a source metadata definition, holding its fields so the analyzers can work
 * on it. It is filled either field by field through the setters or all at once from a MetaData.
 */
using ImageStoreNET.Classes.Data;
using MigrationUI.Data;

namespace MigrationUI.Data.Iv3
{
	/// <summary>
	/// Metadata
	/// </summary>
	public class Iv3MetaData
	{
		private int metaDataId;
		private string name;
		private string description;
		private bool mustBeEntered;
		private bool useAsAltText;
		private bool useAsSystemAltText;
		private bool defaultShow;
		private MetaDataType metaDataType;
		private int iptcKeyId;
		private IptcKey iptcKey;
		private bool albumMustBeEntered;

		/// <summary>
		/// Leaves every field at its default: ids 0, strings and IptcKey null, flags false.
		/// </summary>
		public Iv3MetaData()
		{
		}

		//Getters and setters
		public int MetaDataId { get { return metaDataId; } set { metaDataId = value; } }
		public string Name { get { return name; } set { name = value; } }
		public string Description { get { return description; } set { description = value; } }
		public bool MustBeEntered { get { return mustBeEntered; } set { mustBeEntered = value; } }
		public bool UseAsAltText { get { return useAsAltText; } set { useAsAltText = value; } }
		public bool UseAsSystemAltText { get { return useAsSystemAltText; } set { useAsSystemAltText = value; } }
		public bool DefaultShow { get { return defaultShow; } set { defaultShow = value; } }
		public MetaDataType MetaDataType { get { return metaDataType; } set { metaDataType = value; } }
		/// <summary>
		/// IptcKeyID and IptcKey are stored independently. Setting one does not update the other,
		/// so callers must keep them consistent.
		/// </summary>
		public int IptcKeyID { get { return iptcKeyId; } set { iptcKeyId = value; } }
		public IptcKey IptcKey { get { return iptcKey; } set { iptcKey = value; } }
		public bool AlbumMustBeEntered { get { return albumMustBeEntered; } set { albumMustBeEntered = value; } }

	    /// <summary>
	    /// Copies each of the eleven properties from the source MetaData. Later changes to this
	    /// object do not touch md's own properties.
	    /// </summary>
	    public Iv3MetaData(MetaData md)
	    {
	        this.MetaDataId = md.MetaDataId;
	        this.Name = md.Name;
	        this.Description = md.Description;
	        this.MustBeEntered = md.MustBeEntered;
	        this.UseAsAltText = md.UseAsAltText;
	        this.UseAsSystemAltText = md.UseAsSystemAltText;
	        this.DefaultShow = md.DefaultShow;
	        this.MetaDataType = md.MetaDataType;
	        this.IptcKeyID = md.IptcKeyID;
	        this.IptcKey = md.IptcKey;
	        this.AlbumMustBeEntered = md.AlbumMustBeEntered;
	    }
	}
}
