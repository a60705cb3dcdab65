namespace update_mitavan
{
    /// <summary>更新项：0 为消息（Path 为详情地址），1 为下载文件（从 Path 下载到 Name）</summary>
    public class Item
    {
        public string Type { get; set; }
        public string Content { get; set; }
        public string Path { get; set; }
        public string Name { get; set; }
    }
}
