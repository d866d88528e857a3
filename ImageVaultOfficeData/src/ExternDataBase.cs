namespace ImageVaultOfficeData
{
    /// <summary>
    /// Base data object supplying an integer Id, which defaults to 0.
    /// </summary>
    public class ExternDataBase
    {
        public ExternDataBase()
        {
        }
        public ExternDataBase(int id)
        {
            Id = id;
        }
        public int Id { get; set; }
    }
}
