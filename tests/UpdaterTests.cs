using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using Xunit;

public class UpdaterTests : IDisposable
{
    // The updater reads its site setting once per process, so every case uses this one port.
    private static readonly int Port = FreePort();
    private static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;
    private readonly string work = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    private Process site;

    static UpdaterTests()
    {
        // The updater reads this variable once per process, so it must be set before any case
        // runs, and every case's site has to use this same port.
        Environment.SetEnvironmentVariable("BRIVINIX_UPDATE_SERVER", "https://localhost:" + Port);
    }

    public UpdaterTests()
    {
        Directory.CreateDirectory(work);
        // Clears a context left by an earlier case, so a case that writes none falls back to the
        // folder the user chooses.
        File.Delete(Path.Combine(Folder, "update.context"));
    }

    private static int FreePort()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        // The port is released so the site can bind it; nothing holds it in between.
        listener.Stop();
        return port;
    }

    // The stand-in client, grown with zero bytes to the given size.
    private string Client(long size)
    {
        string path = Path.Combine(work, "served-" + size + ".exe");
        File.WriteAllBytes(path, SetupTests.CarriedClient());
        using (FileStream file = File.OpenWrite(path))
        {
            // Math.Max only grows the file, so Client(0) keeps the bare client bytes, while 2 *
            // 1048576 pads it to 2 MiB.
            file.SetLength(Math.Max(size, file.Length));
        }
        return path;
    }

    private void StartSite(string arguments)
    {
        ProcessStartInfo start = new ProcessStartInfo("python3", "\"" + Path.Combine(Folder, "update_site.py") + "\" --port " + Port + " " + arguments);
        start.UseShellExecute = false;
        start.RedirectStandardOutput = true;
        site = Process.Start(start);
        // Waits for the site's first output line so the updater does not query it before it is
        // listening.
        Assert.StartsWith("serving on", site.StandardOutput.ReadLine());
    }

    private static void WriteContext(params string[] paths)
    {
        // One path per line, each as Base64 of its UTF-8 bytes, so non-ASCII paths survive the
        // round trip.
        File.WriteAllLines(Path.Combine(Folder, "update.context"), paths.Select(path => Convert.ToBase64String(Encoding.UTF8.GetBytes(path))));
    }

    private static FormDriver ShowUpdater()
    {
        FormDriver driver = new FormDriver(new UpdaterForm());
        Assert.True(driver.Pump(() => driver.Button("下载并更新").Enabled, 20));
        return driver;
    }

    private static string VersionLabel(FormDriver driver)
    {
        return driver.Find<Label>(label => label.Text.Contains("当前版本")).Text;
    }

    public void Dispose()
    {
        // Every case starts its site on the same port, so the previous one has to be stopped.
        if (site != null && !site.HasExited) site.Kill();
        File.Delete(Path.Combine(Folder, "update.context"));
    }

    [Fact]
    public void UpdateReplacesTheInstalledClientFromUpdateContext()
    {
        string installed = Path.Combine(work, "百哥入库.exe");
        string marker = Path.Combine(work, "updated.marker");
        File.WriteAllText(installed, "older client");
        WriteContext(installed, marker);
        string served = Client(2 * 1048576);
        StartSite("--version 4.1.0 --notes \"新版说明\" --file \"" + served + "\"");

        using (FormDriver driver = ShowUpdater())
        {
            Assert.StartsWith("发现新版本 4.1.0", VersionLabel(driver));
            Assert.True(driver.Find<TextBox>(box => true).ReadOnly);
            driver.Click("下载并更新");
            Assert.True(driver.Pump(() => driver.Form.IsDisposed, 30));
        }

        Assert.Equal(File.ReadAllBytes(served), File.ReadAllBytes(installed));
        // The marker path holds a timestamp, and it must be less than a minute old.
        Assert.True(DateTime.UtcNow - DateTime.Parse(File.ReadAllText(marker)).ToUniversalTime() < TimeSpan.FromMinutes(1));
    }

    [Fact]
    public void AnOlderOfferFallsBackToTheFixedFullVersionSavedInTheChosenFolder()
    {
        string served = Client(2 * 1048576);
        StartSite("--version 3.9.0 --file \"" + served + "\"");

        using (FormDriver driver = ShowUpdater())
        {
            Assert.StartsWith("当前版本 4.0.3", VersionLabel(driver));
            driver.Find<TextBox>(box => true).Text = work;
            driver.Click("下载并更新");
            Assert.True(driver.Pump(() => driver.Form.IsDisposed, 30));
        }

        Assert.Equal(File.ReadAllBytes(served), File.ReadAllBytes(Path.Combine(work, "星河入库-4.0.3.exe")));
    }

    [Fact]
    public void AMandatoryReleaseKeepsTheFormOpen()
    {
        StartSite("--version 4.1.0 --mandatory --file \"" + Client(2 * 1048576) + "\"");

        using (FormDriver driver = ShowUpdater())
        {
            Button close = driver.Button("必须更新");
            Assert.False(close.Enabled);
            driver.Form.Close();
            // Closing a mandatory release shows a message box instead of closing the form.
            Assert.True(driver.Pump(() => driver.ClosedBoxes.Count > 0, 5));
            Assert.True(driver.Form.Visible);
        }
    }

    [Fact]
    public void AServedFileUnderOneMegabyteIsRefusedAndTheTargetKept()
    {
        string installed = Path.Combine(work, "百哥入库.exe");
        File.WriteAllText(installed, "older client");
        WriteContext(installed);
        StartSite("--version 4.1.0 --file \"" + Client(0) + "\"");

        using (FormDriver driver = ShowUpdater())
        {
            driver.Click("下载并更新");
            Label status = driver.Find<Label>(label => label.Text.StartsWith("正在下载"));
            Assert.True(driver.Pump(() => status.Text.StartsWith("写入新版失败："), 20), status.Text);
            Assert.True(driver.Button("下载并更新").Enabled);
        }

        Assert.Equal("older client", File.ReadAllText(installed));
    }
}
