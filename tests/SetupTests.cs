using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

public class SetupTests
{
    /// <summary>
    /// Must match the file name Install writes.
    /// </summary>
    private const string Executable = "百哥入库.exe";

    // The client the setup carries: the stand-in embedded as the resource MideLio.exe.
    internal static byte[] CarriedClient()
    {
        using (Stream resource = typeof(SetupForm).Assembly.GetManifestResourceStream("MideLio.exe"))
        using (MemoryStream copy = new MemoryStream())
        {
            resource.CopyTo(copy);
            return copy.ToArray();
        }
    }

    private static FormDriver ShowSetup(string folder)
    {
        // Removed first so the assertions see only this run's values. The false argument avoids a
        // throw when the key is absent.
        Registry.CurrentUser.DeleteSubKeyTree(@"Software\MideLio", false);
        FormDriver driver = new FormDriver(new SetupForm());
        // The directory box is the only top-level TextBox, so the first match is it.
        driver.Find<TextBox>(box => true).Text = folder;
        return driver;
    }

    [Fact]
    public void InstallWritesTheCarriedClientOverAStaleInstallAndRegistersIt()
    {
        string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(folder);
        string executable = Path.Combine(folder, Executable);
        // A stale staging file and an older client exercise the delete before CreateNew and the
        // overwrite of the executable.
        File.WriteAllText(executable + ".installing", "stale");
        File.WriteAllText(executable, "older client");
        byte[] carried = CarriedClient();

        using (FormDriver driver = ShowSetup(folder))
        {
            driver.Click("立即安装");
            // On Mono the desktop shortcut step ends in a message box; the driver closes it.
            driver.Pump(() => driver.Button("立即安装").Enabled || driver.Form.IsDisposed, 10);
        }

        Assert.Equal(new byte[] { 0x4d, 0x5a }, carried.Take(2));
        Assert.Equal(carried, File.ReadAllBytes(executable));
        Assert.False(File.Exists(executable + ".installing"));
        using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\MideLio"))
        {
            Assert.Equal(folder, key.GetValue("InstallPath"));
            Assert.Equal(executable, key.GetValue("ExecutablePath"));
            Assert.Equal("4.0.3", key.GetValue("Version"));
        }
    }

    [Fact]
    public void AnEmptyFolderBoxWarnsAndWritesNothing()
    {
        using (FormDriver driver = ShowSetup("   "))
        {
            driver.Click("立即安装");
            Assert.True(driver.Pump(() => driver.ClosedBoxes.Count > 0, 5));

            // Exactly one box is expected, captioned with the form title as the warning uses.
            Assert.Equal(new[] { driver.Form.Text }, driver.ClosedBoxes);
            Assert.Null(Registry.CurrentUser.OpenSubKey(@"Software\MideLio"));
            // The warning returns before any control is disabled.
            Assert.All(driver.Form.Controls.OfType<Control>(), control => Assert.True(control.Enabled));
        }
    }
}
