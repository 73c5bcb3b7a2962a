using SQLite;

namespace GALMEZA.Game.DataBase
{
    /// <summary>
    /// The base of the balance's records: their id.
    /// </summary>
    public class UltimateData
    {
        [PrimaryKey]
        public int Id { get; set; }
    }
}
