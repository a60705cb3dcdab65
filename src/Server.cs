using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;
using update_mitavan.Properties;

namespace update_mitavan
{
    /// <summary>更新服务：读取更新描述，结束并清理主程序</summary>
    public static class Server
    {
        #region 读取更新描述
        /// <summary>读取 www + update.xml，如 &lt;update version="1.1.0"&gt;&lt;item type="1" content="" path="" name="" /&gt;&lt;/update&gt;；失败返回 null</summary>
        public static Uvxml Rxml()
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(Resources.www + "update.xml");
                Uvxml uv = new Uvxml();
                uv.Version = doc.DocumentElement.GetAttribute("version");
                uv.Ils = new List<Item>();
                foreach (XmlElement e in doc.DocumentElement.GetElementsByTagName("item"))
                {
                    Item i = new Item();
                    i.Type = e.GetAttribute("type");
                    i.Content = e.GetAttribute("content");
                    i.Path = e.GetAttribute("path");
                    i.Name = e.GetAttribute("name");
                    uv.Ils.Add(i);
                }
                return uv;
            }
            catch (Exception)
            {
                return null;
            }
        }
        #endregion
        #region 主程序
        /// <summary>结束正在运行的主程序 quickto.exe</summary>
        public static void CloseMitavan()
        {
            List<Process> ps = new List<Process>(Process.GetProcessesByName("quickto"));
            //Mono 下主程序由 mono-sgen 运行，从命令行找出 quickto.exe
            foreach (Process p in Process.GetProcessesByName("mono-sgen"))
            {
                string cmdline = "/proc/" + p.Id + "/cmdline";
                if (File.Exists(cmdline) && Array.Exists(File.ReadAllText(cmdline).Split('\0'), a => Path.GetFileName(a) == "quickto.exe"))
                {
                    ps.Add(p);
                }
            }
            foreach (Process p in ps)
            {
                p.Kill();
                p.WaitForExit();
            }
        }
        /// <summary>从当前目录删除主程序，腾出位置给新文件</summary>
        public static void DelMitavan()
        {
            File.Delete(Path.Combine(Environment.CurrentDirectory, "quickto.exe"));
        }
        #endregion
    }
}
