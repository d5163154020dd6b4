/*
 * A Windows Forms installer with a fixed-size dialog where the user picks a target folder, which
 * defaults to a subfolder of Program Files. Install copies an executable embedded as a manifest
 * resource into that folder, records its paths and version under a per-user registry key, puts a
 * desktop shortcut in place and starts the installed program. The copy is written to a side file
 * first and renamed to the final name only after the full write succeeds. Main runs the form on an
 * STA thread, which the folder dialog and the late-bound shell COM object both need.
 */
using System;
using System.Drawing;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;

internal sealed class SetupForm : Form
{
    /// <summary>
    /// These controls are fields, not locals, because Install reads the path box and disables the
    /// controls during the work, then re-enables them on failure.
    /// </summary>
    private readonly TextBox directoryBox = new TextBox();
    private readonly Button browseButton = new Button();
    private readonly Button installButton = new Button();
    private readonly Button cancelButton = new Button();
    private readonly Label statusLabel = new Label();

    public SetupForm()
    {
        Text = "百哥入库 4.0.3 安装程序";
        ClientSize = new Size(620, 365);
        MinimumSize = new Size(636, 404);
        StartPosition = FormStartPosition.CenterScreen;
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        BackColor = Color.FromArgb(245, 247, 249);
        Font = new Font("Microsoft YaHei UI", 9F);
        // The window takes the icon of the running setup executable itself.
        Icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath);

        Label title = new Label();
        title.Text = "安装百哥入库";
        title.Font = new Font(Font.FontFamily, 18F, FontStyle.Bold);
        title.ForeColor = Color.FromArgb(25, 39, 48);
        title.Location = new Point(30, 26);
        title.AutoSize = true;

        Label subtitle = new Label();
        subtitle.Text = "安装后从桌面快捷方式启动，以后的更新会自动写入这个安装目录。";
        subtitle.ForeColor = Color.FromArgb(82, 98, 108);
        subtitle.Location = new Point(32, 69);
        subtitle.AutoSize = true;

        Panel panel = new Panel();
        panel.Location = new Point(30, 105);
        panel.Size = new Size(560, 72);
        panel.BackColor = Color.White;
        panel.BorderStyle = BorderStyle.FixedSingle;

        Label info = new Label();
        info.Text = "✓  单文件安装    ✓  桌面快捷方式    ✓  安装目录内自动更新";
        info.Location = new Point(18, 24);
        info.AutoSize = true;
        info.ForeColor = Color.FromArgb(25, 89, 72);
        info.Font = new Font(Font.FontFamily, 10F, FontStyle.Bold);
        panel.Controls.Add(info);

        Label folderLabel = new Label();
        folderLabel.Text = "安装位置";
        folderLabel.Location = new Point(30, 197);
        folderLabel.AutoSize = true;
        folderLabel.Font = new Font(Font.FontFamily, 9F, FontStyle.Bold);

        directoryBox.Location = new Point(30, 221);
        directoryBox.Size = new Size(452, 27);
        // This is only the starting text; Install trims whatever the box holds and creates the
        // folder if it is missing.
        directoryBox.Text = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "MideLio");

        browseButton.Text = "自定义目录";
        browseButton.Location = new Point(492, 220);
        browseButton.Size = new Size(98, 30);
        browseButton.Click += delegate { BrowseDirectory(); };

        statusLabel.Location = new Point(30, 266);
        statusLabel.Size = new Size(560, 36);
        statusLabel.ForeColor = Color.FromArgb(82, 98, 108);
        statusLabel.Text = "默认安装到 C 盘 Program Files，也可以选择其他磁盘。";

        cancelButton.Text = "取消";
        cancelButton.Location = new Point(386, 315);
        cancelButton.Size = new Size(94, 34);
        cancelButton.Click += delegate { Close(); };

        installButton.Text = "立即安装";
        installButton.Location = new Point(490, 315);
        installButton.Size = new Size(100, 34);
        installButton.BackColor = Color.FromArgb(8, 127, 169);
        installButton.ForeColor = Color.White;
        installButton.FlatStyle = FlatStyle.Flat;
        installButton.FlatAppearance.BorderSize = 0;
        installButton.Click += delegate { Install(); };

        Controls.AddRange(new Control[] { title, subtitle, panel, folderLabel, directoryBox, browseButton, statusLabel, cancelButton, installButton });
    }

    private void BrowseDirectory()
    {
        using (FolderBrowserDialog dialog = new FolderBrowserDialog())
        {
            dialog.Description = "选择百哥入库安装目录";
            // If the typed path does not exist yet, the dialog opens at Program Files instead;
            // cancelling leaves the box unchanged.
            dialog.SelectedPath = Directory.Exists(directoryBox.Text)
                ? directoryBox.Text
                : Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                directoryBox.Text = dialog.SelectedPath;
            }
        }
    }

    private void Install()
    {
        string directory = directoryBox.Text.Trim();
        // A blank or whitespace-only path is rejected before any control is disabled, so the form
        // stays usable.
        if (String.IsNullOrWhiteSpace(directory))
        {
            MessageBox.Show(this, "请选择安装目录。", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
        }
        installButton.Enabled = false;
        browseButton.Enabled = false;
        directoryBox.Enabled = false;
        cancelButton.Enabled = false;
        statusLabel.Text = "正在写入安装文件并创建桌面快捷方式...";
        // The install runs synchronously on the UI thread, so the message loop cannot paint until
        // Install returns; Refresh forces the new status and disabled state onto the screen first.
        Refresh();

        try
        {
            Directory.CreateDirectory(directory);
            string executable = Path.Combine(directory, "百哥入库.exe");
            string staging = executable + ".installing";
            // WriteClient opens with CreateNew, which throws if the file exists, so a side file
            // left by an interrupted run is cleared first.
            TryDelete(staging);
            WriteClient(staging);
            // File.Move throws when the destination exists, so the old executable is removed
            // first; if it is running, Delete throws and the catch reports it, leaving the staging
            // file behind.
            if (File.Exists(executable))
            {
                File.Delete(executable);
            }
            File.Move(staging, executable);
            // Registration and the shortcut come only after the executable is in its final place,
            // so neither can point at a missing file.
            WriteInstallRegistration(directory, executable);
            CreateDesktopShortcut(executable);
            statusLabel.Text = "安装完成，正在启动百哥入库...";
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.FileName = executable;
            startInfo.WorkingDirectory = directory;
            startInfo.UseShellExecute = true;
            Process.Start(startInfo);
            DialogResult = DialogResult.OK;
            Close();
        }
        catch (Exception error)
        {
            // Any step can fail partway through; the controls are re-enabled so the user can
            // retry, but files, registry values or shortcuts written before the failure are left
            // as they are.
            installButton.Enabled = true;
            browseButton.Enabled = true;
            directoryBox.Enabled = true;
            cancelButton.Enabled = true;
            statusLabel.Text = "安装未完成，请检查目录权限或关闭正在运行的客户端。";
            MessageBox.Show(this, error.Message, "百哥入库安装失败", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    private static void WriteClient(string path)
    {
        // The resource name must match the embedded name exactly; an absent resource yields null,
        // which is turned into an error that Install shows.
        using (Stream source = Assembly.GetExecutingAssembly().GetManifestResourceStream("MideLio.exe"))
        {
            if (source == null)
            {
                throw new InvalidDataException("安装包内的客户端文件缺失。");
            }
            // FileShare.None keeps other processes from opening the half-written file until the
            // copy finishes.
            using (FileStream target = new FileStream(path, FileMode.CreateNew, FileAccess.Write, FileShare.None))
            {
                source.CopyTo(target);
            }
        }
    }

    private static void WriteInstallRegistration(string directory, string executable)
    {
        // CreateSubKey opens the key if it exists, so a reinstall overwrites the three values; the
        // version literal repeats the one in the window title and the shortcut description.
        using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\MideLio"))
        {
            key.SetValue("InstallPath", directory, RegistryValueKind.String);
            key.SetValue("ExecutablePath", executable, RegistryValueKind.String);
            key.SetValue("Version", "4.0.3", RegistryValueKind.String);
        }
    }

    private static void CreateDesktopShortcut(string target)
    {
        string desktop = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
        string shortcut = Path.Combine(desktop, "百哥入库.lnk");
        // The shell object is created by ProgID and driven through reflection, so no interop
        // assembly is needed; a null type means the ProgID is not registered.
        Type shellType = Type.GetTypeFromProgID("WScript.Shell");
        if (shellType == null)
        {
            throw new InvalidOperationException("系统快捷方式组件不可用。");
        }
        object shell = Activator.CreateInstance(shellType);
        object link = shellType.InvokeMember("CreateShortcut", BindingFlags.InvokeMethod, null, shell, new object[] { shortcut });
        Type linkType = link.GetType();
        linkType.InvokeMember("TargetPath", BindingFlags.SetProperty, null, link, new object[] { target });
        linkType.InvokeMember("WorkingDirectory", BindingFlags.SetProperty, null, link, new object[] { Path.GetDirectoryName(target) });
        linkType.InvokeMember("Description", BindingFlags.SetProperty, null, link, new object[] { "百哥入库 4.0.3" });
        // The ",0" suffix selects the first icon resource inside the target executable.
        linkType.InvokeMember("IconLocation", BindingFlags.SetProperty, null, link, new object[] { target + ",0" });
        // The shortcut exists only in memory until Save writes the .lnk file.
        linkType.InvokeMember("Save", BindingFlags.InvokeMethod, null, link, null);
    }

    /// <summary>
    /// Errors are swallowed; if a leftover file cannot be removed, the CreateNew in WriteClient
    /// then fails and that error is the one the user sees.
    /// </summary>
    private static void TryDelete(string path)
    {
        try
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
        catch
        {
        }
    }
}

internal static class BrivinixSetup
{
    [STAThread]
    private static void Main()
    {
        Application.EnableVisualStyles();
        // This has to run before any window is created, which is why it comes before the form is
        // constructed.
        Application.SetCompatibleTextRenderingDefault(false);
        Application.Run(new SetupForm());
    }
}
