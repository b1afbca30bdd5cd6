/*
 * Key-value setting row; Key is the primary key, so each key appears once.
 */
using CALVINO.Core.Models;
using SQLite;

namespace CALVINO.DataAccess.Models
{
    public class AppSettingModel
    {
        [PrimaryKey]
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
