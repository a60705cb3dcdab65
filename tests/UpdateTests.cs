using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using update_mitavan;
using update_mitavan.Properties;
using Xunit;

// The update site is an HttpListener on the www address; each test runs in its own temporary program folder.
public class UpdateTests : IDisposable
{
    private readonly string home = Environment.CurrentDirectory;
    private readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "app");
    private readonly Dictionary<string, string> site = new Dictionary<string, string>();
    private HttpListener listener;

    public UpdateTests()
    {
        Directory.CreateDirectory(dir);
        Environment.CurrentDirectory = dir;
        Settings.Default.version = "1.0.0";
    }

    public void Dispose()
    {
        if (listener != null) listener.Close();
        Environment.CurrentDirectory = home;
        Directory.Delete(Path.GetDirectoryName(dir), true);
    }

    private void Serve(string xml)
    {
        site["/update.xml"] = xml;
        listener = new HttpListener();
        listener.Prefixes.Add(Resources.www);
        listener.Start();
        new Thread(() =>
        {
            try
            {
                while (true)
                {
                    HttpListenerContext c = listener.GetContext();
                    string body;
                    if (!site.TryGetValue(c.Request.Url.AbsolutePath, out body)) c.Response.StatusCode = 404;
                    byte[] b = Encoding.UTF8.GetBytes(body ?? "");
                    c.Response.OutputStream.Write(b, 0, b.Length);
                    c.Response.Close();
                }
            }
            catch (Exception) { }
        }) { IsBackground = true }.Start();
    }

    private static T Get<T>(Update f, string name)
    {
        return (T)typeof(Update).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
    }

    private static void Call(Update f, string name)
    {
        typeof(Update).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(f, new object[] { f, EventArgs.Empty });
    }

    private static void Pump(Func<bool> done)
    {
        DateTime end = DateTime.Now.AddSeconds(20);
        while (!done() && DateTime.Now < end)
        {
            Application.DoEvents();
            Thread.Sleep(10);
        }
        Assert.True(done());
    }

    // Shows the window and waits for time_load to run the check.
    private static Update Open()
    {
        Update f = new Update();
        f.Show();
        Pump(() => Get<Label>(f, "lbl_status").Text != "正在查询可用更新...");
        return f;
    }

    // The quickto.exe stand-in logs the line it was started with to quickto.log.
    private static void CopyMainProgram()
    {
        File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "quickto.exe"), "quickto.exe");
    }

    private static string Xml(string version, string items)
    {
        return "<update version=\"" + version + "\">" + items + "</update>";
    }

    [Theory]
    [InlineData(null, "获取更新信息失败.请检查网络。", "取  消")]
    [InlineData("<update version=", "获取更新信息失败.请检查网络。", "取  消")]
    [InlineData("<update version=\"1.0.0\"><item type=\"0\" content=\"x\" /></update>", "已是最新版本", "确  定")]
    public void CheckWithoutNewVersionSaysWhy(string xml, string status, string button)
    {
        if (xml != null) Serve(xml);
        using (Update f = Open())
        {
            Assert.Contains(status, Get<Label>(f, "lbl_status").Text);
            Assert.Equal(button, Get<Label>(f, "lbl_btn").Text);
            Assert.False(Get<Label>(f, "lbl_update").Visible);
        }
    }

    [Fact]
    public void CheckListsMessagesAndUpdateWithNothingToDownloadSavesVersion()
    {
        Serve(Xml("2.0", "<item type=\"0\" content=\"修复\" path=\"http://localhost/a\" /><item type=\"0\" content=\"优化\" />"));
        using (Update f = Open())
        {
            DataGridView dgv = Get<DataGridView>(f, "dgv_items");
            Assert.Equal("检测到有新版本，是否立即更新？", Get<Label>(f, "lbl_status").Text);
            Assert.True(Get<Label>(f, "lbl_update").Visible);
            Assert.Equal(2, dgv.Rows.Count);
            Assert.Equal("修复", dgv.Rows[0].Cells[0].Value);
            Assert.Equal("http://localhost/a", dgv.Rows[0].Cells[1].Tag);
            Assert.Equal("优化", dgv.Rows[1].Cells[0].Value);

            Call(f, "lbl_update_Click");
            Assert.Contains("已是最新版本", Get<Label>(f, "lbl_status").Text);
            Assert.Equal("2.0", Settings.Default.version);
        }
    }

    [Fact]
    public void UpdateEndsMainProgramAndDownloadsFilesIntoFolder()
    {
        CopyMainProgram();
        Process running = Process.Start("quickto.exe", "old");
        Pump(() => File.Exists("quickto.log"));
        site["/new.exe"] = "new";
        site["/a.txt"] = "a";
        Serve(Xml("2.0", "<item type=\"1\" content=\"1\" path=\"" + Resources.www + "new.exe\" name=\"quickto.exe\" />"
            + "<item type=\"1\" content=\"2\" path=\"" + Resources.www + "a.txt\" name=\"../a.txt\" />"
            + "<item type=\"1\" content=\"3\" path=\"" + Resources.www + "a.txt\" name=\"a.txt\" />"));
        using (Update f = Open())
        {
            Call(f, "lbl_update_Click");
            Pump(() => !Get<Label>(f, "lbl_progress").Visible);
            Assert.True(running.HasExited);
            Assert.Contains("已是最新版本", Get<Label>(f, "lbl_status").Text);
        }
        Assert.Equal("new", File.ReadAllText("quickto.exe"));
        Assert.Equal("a", File.ReadAllText("a.txt"));
        Assert.False(File.Exists("../a.txt"));
        Assert.Equal("2.0", Settings.Default.version);
    }

    [Fact]
    public void UpdateWithFailedDownloadSaysSoAndKeepsVersion()
    {
        Serve(Xml("2.0", "<item type=\"1\" content=\"1\" path=\"" + Resources.www + "missing.exe\" name=\"quickto.exe\" />"));
        using (Update f = Open())
        {
            Call(f, "lbl_update_Click");
            Pump(() => !Get<Label>(f, "lbl_progress").Visible);
            Assert.Equal("更新失败.请检查网络。", Get<Label>(f, "lbl_status").Text);
        }
        Assert.Equal("1.0.0", Settings.Default.version);
    }

    [Fact]
    public void WindowRegionHasRoundCorners()
    {
        using (Update f = Open())
        {
            Pump(() => f.Region != null);
            Assert.False(f.Region.IsVisible(0, 0));
            Assert.False(f.Region.IsVisible(f.ClientSize.Width - 1, f.ClientSize.Height - 1));
            Assert.True(f.Region.IsVisible(f.ClientSize.Width / 2, 1));
        }
    }

    [Fact]
    public void ButtonStartsMainProgramWithVersionAndCloses()
    {
        CopyMainProgram();
        using (Update f = Open())
        {
            Call(f, "lbl_btn_Click");
            Pump(() => File.Exists("quickto.log"));
            Server.CloseMitavan();
            Assert.Equal("quickto.exe 1.0.0", File.ReadAllText("quickto.log").Trim());
            Assert.False(f.Visible);
        }
    }
}
