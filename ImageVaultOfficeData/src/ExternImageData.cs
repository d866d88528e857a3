/*
 * Serializable data object for one image, holding its id, temporary and original file names,
 * category names, metadata and the conversion formats it offers.
 */
using System;
using System.Collections.Generic;

namespace ImageVaultOfficeData
{
    [Serializable]
    public class ExternImageData : ExternDataBase
    {
        public ExternImageData()
        {
        }
        /// <summary>
        /// The inherited Id is not set here and stays 0, and ConversionFormats, Categories and
        /// Metadata stay null until assigned.
        /// </summary>
        public ExternImageData(int imageID, string tempFilename, string originalFilename)
        {
            ImageID = imageID;
            TempFilename = tempFilename;
            OriginalFilename = originalFilename;
        }

        private ExternConversioFormatData[] _conversioFormats; 

        public ExternConversioFormatData[] ConversionFormats
        {
            get
            {
                return this._conversioFormats;
            }
            set
            {
                this._conversioFormats = value;
            }
        }

        public int ImageID { get; set; }
        public string TempFilename { get; set; }
        public string OriginalFilename { get; set; }
        /// <summary>
        /// A public field rather than a property, holding category names as strings instead of
        /// ExternCategory objects.
        /// </summary>
        public List<string> Categories;
        public List<ExternMetaData> Metadata { get; set; }
    }
}
