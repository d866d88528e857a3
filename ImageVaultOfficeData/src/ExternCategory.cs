/*
 * Pairs a category's numeric id with its name as plain data.
 */
namespace ImageVaultOfficeData
{
    public class ExternCategory
    {
        public int CategoryID { get; set; }
        public string Name { get; set; }
    }
}
