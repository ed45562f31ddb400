/*
 * SQLite-mapped category row with one name column per language code. `Name` is marked `[Ignore]`,
 * so it exists only at runtime and is never read from or written to the table. `Score` and
 * `IsActive` are stored with the row.
 */
using SQLite;

namespace TrainMemory.Core.Models
{
    public class Category
    {
        [PrimaryKey, AutoIncrement]
        public int CategoryId { get; set; }
        [Ignore] public string Name { get; set; }
        public string EN { get; set; }
        public string RU { get; set; }
        public string ES { get; set; }
        public string HI { get; set; }
        public string PT { get; set; }
        public string ID { get; set; }
        public string DE { get; set; }
        public string BN { get; set; }
        public string FR { get; set; }
        public string IT { get; set; }
        public string VI { get; set; }
        public string ZH { get; set; }
        public string ImageUrl { get; set; }
        public bool IsActive { get; set; }
        public int Score { get; set; }
    }
}
