using System.Collections.Generic;

namespace update_mitavan
{
    /// <summary>更新描述：版本号和更新项</summary>
    public class Uvxml
    {
        public string Version { get; set; }
        public List<Item> Ils { get; set; }
    }
}
