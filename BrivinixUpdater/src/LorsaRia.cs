/*
 * Runs a Windows Forms updater that reads release details from a server, downloads a new
 * executable over HTTPS, and installs it over an existing copy or into a chosen folder. The
 * constructor reads an update.context file next to the updater to learn the installed executable
 * and a marker path. If the executable path has a folder, the install location is fixed to that
 * folder. Once the form is shown, a background task queries the bootstrap endpoint and posts the
 * chosen release back to the UI thread, which then enables downloading. StartDownload writes to a
 * per-user staging file, DownloadCompleted checks it, and FinishUpdate moves it into place on a
 * worker thread, starts it and closes the form.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using System.Reflection;

/// <summary>
/// Shape of the bootstrap JSON; the lower-case property names let JavaScriptSerializer map the keys
/// directly, and update is read only when ok is true.
/// </summary>
internal sealed class BootstrapResponse
{
    public bool ok { get; set; }
    public UpdateRelease update { get; set; }
}

/// <summary>
/// Release data from the server. If download_url is not an absolute https URL, LoadRelease replaces
/// the whole release with a fallback. mandatory forces the update only when version is newer than
/// CurrentVersion.
/// </summary>
internal sealed class UpdateRelease
{
    public string version { get; set; }
    public string notes { get; set; }
    public string download_url { get; set; }
    public bool mandatory { get; set; }
}

internal sealed class UpdaterForm : Form
{
    private const string CurrentVersion = "4.0.3";
    /// <summary>
    /// The server base comes from an environment variable when it is set, otherwise from the fixed
    /// default. Both derived URLs embed CurrentVersion, so the fallback download points at the
    /// running version's own build.
    /// </summary>
    private static readonly string UpdateServer = Environment.GetEnvironmentVariable("BRIVINIX_UPDATE_SERVER") ?? "https://updates.example";
    private static readonly string CurrentDownloadUrl = UpdateServer + "/downloads/BrivinixLibrary-" + CurrentVersion + ".exe";
    private static readonly string BootstrapUrl = UpdateServer + "/api/bootstrap.php?version=" + CurrentVersion;

    private readonly Label versionLabel = new Label();
    private readonly Label notesLabel = new Label();
    private readonly TextBox folderBox = new TextBox();
    private readonly ProgressBar progress = new ProgressBar();
    private readonly Label statusLabel = new Label();
    private readonly Button browseButton = new Button();
    private readonly Button downloadButton = new Button();
    private readonly Button cancelButton = new Button();
    /// <summary>
    /// Non-null only while a download runs; the cancel button uses this to choose between
    /// cancelling and closing, and DownloadCompleted disposes and clears it.
    /// </summary>
    private WebClient downloader;
    private UpdateRelease release;
    /// <summary>
    /// Staging file under local application data; the download goes here and only moves to
    /// targetPath after validation.
    /// </summary>
    private string temporaryPath;
    private string targetPath;
    /// <summary>
    /// Filled from update.context; an empty value means no installed executable is known and no
    /// marker file is written.
    /// </summary>
    private string sourceExecutable;
    private string updateMarker;
    /// <summary>
    /// True when the context names an installed executable with a folder. The folder then cannot be
    /// changed, and that file is replaced in place if it still exists.
    /// </summary>
    private bool installedTarget;
    /// <summary>
    /// Set only for a mandatory release that is newer than CurrentVersion; while it is true and
    /// updateSucceeded is false, the form refuses to close.
    /// </summary>
    private bool forcedUpdate;
    private bool updateSucceeded;

    public UpdaterForm ()
    {
        Text = "星河入库更新器";
        ClientSize = new Size(610, 390);
        MinimumSize = new Size(626, 429);
        StartPosition = FormStartPosition.CenterScreen;
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        BackColor = Color.FromArgb(245, 247, 249);
        Font = new Font("Microsoft YaHei UI", 9F);
        Icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath);

        var title = new Label { Text = "星河入库更新下载", Font = new Font(Font.FontFamily, 17F, FontStyle.Bold), ForeColor = Color.FromArgb(25, 39, 48), Location = new Point(28, 24), AutoSize = true };
        var tip = new Label { Text = "内置下载不经过浏览器，并自动更新当前安装目录。", ForeColor = Color.FromArgb(82, 98, 108), Location = new Point(30, 61), AutoSize = true };
        versionLabel.Location = new Point(30, 99);
        versionLabel.Size = new Size(550, 22);
        versionLabel.Font = new Font(Font.FontFamily, 10F, FontStyle.Bold);
        versionLabel.Text = "正在读取官网版本...";
        notesLabel.Location = new Point(30, 127);
        notesLabel.Size = new Size(550, 50);
        notesLabel.ForeColor = Color.FromArgb(72, 87, 97);
        var folderLabel = new Label { Text = "安装目录", Location = new Point(30, 191), AutoSize = true, Font = new Font(Font.FontFamily, 9F, FontStyle.Bold) };
        folderBox.Location = new Point(30, 215);
        folderBox.Size = new Size(446, 27);
        folderBox.Text = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
        browseButton.Text = "选择目录";
        browseButton.Location = new Point(486, 214);
        browseButton.Size = new Size(94, 30);
        browseButton.Click += delegate { BrowseFolder(); };
        progress.Location = new Point(30, 265);
        progress.Size = new Size(550, 18);
        progress.Minimum = 0;
        progress.Maximum = 100;
        statusLabel.Location = new Point(30, 291);
        statusLabel.Size = new Size(550, 38);
        statusLabel.ForeColor = Color.FromArgb(82, 98, 108);
        statusLabel.Text = "准备下载";
        cancelButton.Text = "关闭";
        cancelButton.Location = new Point(380, 337);
        cancelButton.Size = new Size(94, 34);
        // During a download this cancels, and DownloadCompleted then sees Cancelled; otherwise it
        // closes, which HandleFormClosing may veto.
        cancelButton.Click += delegate { if (downloader != null && downloader.IsBusy) downloader.CancelAsync(); else Close(); };
        downloadButton.Text = "下载并更新";
        downloadButton.Location = new Point(484, 337);
        downloadButton.Size = new Size(96, 34);
        downloadButton.BackColor = Color.FromArgb(8, 127, 169);
        downloadButton.ForeColor = Color.White;
        downloadButton.FlatStyle = FlatStyle.Flat;
        downloadButton.FlatAppearance.BorderSize = 0;
        // Stays disabled until LoadRelease has stored a release, so StartDownload normally sees a
        // non-null release.
        downloadButton.Enabled = false;
        downloadButton.Click += delegate { StartDownload(); };
        Controls.AddRange(new Control[] { title, tip, versionLabel, notesLabel, folderLabel, folderBox, browseButton, progress, statusLabel, cancelButton, downloadButton });
        // Must run before the check below, because it fills sourceExecutable.
        LoadContext();
        if (!String.IsNullOrWhiteSpace(sourceExecutable))
        {
            string folder = Path.GetDirectoryName(sourceExecutable);
            if (!String.IsNullOrWhiteSpace(folder))
            {
                folderBox.Text = folder;
                installedTarget = true;
                folderBox.ReadOnly = true;
                browseButton.Enabled = false;
            }
        }
        // The lookup starts on Shown, after the window handle exists, because LoadRelease reports
        // back through BeginInvoke, which needs that handle.
        Shown += delegate { LoadRelease(); };
        FormClosing += HandleFormClosing;
    }

    /// <summary>
    /// Line one of update.context is the installed executable path and line two the marker path,
    /// each Base64-encoded UTF-8. Any failure, such as a missing file or bad Base64 on either line,
    /// resets both values to empty.
    /// </summary>
    private void LoadContext ()
    {
        try
        {
            string contextPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "update.context");
            string[] values = File.ReadAllLines(contextPath);
            if (values.Length > 0) sourceExecutable = Decode(values [0]);
            if (values.Length > 1) updateMarker = Decode(values [1]);
        }
        catch
        {
            sourceExecutable = "";
            updateMarker = "";
        }
    }

    private static string Decode (string encoded)
    {
        // Surrounding whitespace is trimmed first; invalid Base64 throws FormatException, which
        // LoadContext catches.
        return Encoding.UTF8.GetString(Convert.FromBase64String(encoded.Trim()));
    }

    private void LoadRelease ()
    {
        statusLabel.Text = "正在连接官网更新接口...";
        Task.Factory.StartNew(() =>
        {
            UpdateRelease loaded = null;
            string error = "";
            try
            {
                using (WebClient client = CreateClient())
                {
                    // Appending the current tick count makes every request URL different, so a
                    // cached earlier response is not reused.
                    string json = client.DownloadString(BootstrapUrl + "&_=" + DateTime.UtcNow.Ticks);
                    BootstrapResponse payload = new JavaScriptSerializer().Deserialize<BootstrapResponse>(json);
                    if (payload != null && payload.ok) loaded = payload.update;
                }
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
            // Falls back to the current version's direct link when the request failed, the payload
            // was not ok, the version is missing or older, or the link is not https. For example,
            // server version 4.0.1 compares below 4.0.3 and is replaced. The fallback has
            // mandatory false, so it never forces an update.
            if (loaded == null || String.IsNullOrWhiteSpace(loaded.version) || CompareVersions(loaded.version, CurrentVersion) < 0 || !IsHttpsUrl(loaded.download_url))
            {
                loaded = new UpdateRelease { version = CurrentVersion, notes = "版本接口连接异常，已准备官网 " + CurrentVersion + " 完整版直链。", download_url = CurrentDownloadUrl };
            }
            // Controls may only be touched on the UI thread, so the result is posted back from the
            // worker task.
            BeginInvoke(new MethodInvoker(delegate
            {
                release = loaded;
                // A negative result means the server release is newer: 4.0.3 against 4.1 gives -1.
                // An equal version only offers a re-download.
                int compared = CompareVersions(CurrentVersion, release.version);
                forcedUpdate = release.mandatory && compared < 0;
                versionLabel.Text = (compared < 0)
                    ? "发现新版本 " + release.version + "    当前版本 " + CurrentVersion
                    : "当前版本 " + CurrentVersion + "    可重新下载完整版";
                notesLabel.Text = String.IsNullOrWhiteSpace(release.notes)
                    ? "官网已发布可下载版本。"
                    : release.notes.Replace("\n", "  ");
                // A non-empty error always means the fallback release is in use, because loaded
                // stays null after any exception.
                statusLabel.Text = String.IsNullOrWhiteSpace(error)
                    ? "请选择保存目录后开始下载。"
                    : "版本接口连接异常，已切换官网固定下载地址。";
                cancelButton.Text = forcedUpdate ? "必须更新" : "关闭";
                cancelButton.Enabled = !forcedUpdate;
                downloadButton.Enabled = true;
            }));
        });
    }

    /// <summary>
    /// Vetoes every close, including the title-bar button, while an update is forced. FinishUpdate
    /// sets updateSucceeded before calling Close, so that final close goes through.
    /// </summary>
    private void HandleFormClosing (object sender, FormClosingEventArgs args)
    {
        if (!forcedUpdate || updateSucceeded)
        {
            return;
        }

        args.Cancel = true;
        MessageBox.Show(this, "此版本已被设置为强制更新，请完成更新后继续使用。",
            "星河入库更新器", MessageBoxButtons.OK, MessageBoxIcon.Information);
    }

    private static WebClient CreateClient ()
    {
        // Sets the process-wide protocol before each client is built, so every request here
        // negotiates TLS 1.2.
        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
        WebClient client = new WebClient();
        client.Headers [HttpRequestHeader.UserAgent] = "BrivinixLibrary-Updater/" + CurrentVersion;
        return client;
    }

    private static bool IsHttpsUrl (string value)
    {
        Uri uri;
        // Null, relative or malformed values fail TryCreate and return false.
        return Uri.TryCreate(value, UriKind.Absolute, out uri) && uri.Scheme == Uri.UriSchemeHttps;
    }

    private void BrowseFolder ()
    {
        using (FolderBrowserDialog dialog = new FolderBrowserDialog())
        {
            dialog.Description = "选择新版星河入库的保存目录";
            dialog.SelectedPath = Directory.Exists(folderBox.Text) ? folderBox.Text : Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            if (dialog.ShowDialog(this) == DialogResult.OK) folderBox.Text = dialog.SelectedPath;
        }
    }

    /// <summary>
    /// Works out the final and staging paths and then starts an asynchronous download. Folder or
    /// path errors are reported, and the UI is left unchanged.
    /// </summary>
    private void StartDownload ()
    {
        string folder = folderBox.Text.Trim();
        if (release == null || !IsHttpsUrl(release.download_url))
        {
            MessageBox.Show(this, "更新地址尚未准备好。", "星河入库更新器", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
        }
        try
        {
            Directory.CreateDirectory(folder);
            string version = SafeVersion(release.version);
            // The installed executable is replaced in place while it still exists. Otherwise a
            // versioned name is used in the folder, for example version 4.1.0 gives a file name
            // ending in -4.1.0.exe.
            targetPath = installedTarget && File.Exists(sourceExecutable)
                ? sourceExecutable
                : Path.Combine(folder, "星河入库-" + version + ".exe");
            string downloads = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BrivinixLibrary", "Updates");
            Directory.CreateDirectory(downloads);
            temporaryPath = Path.Combine(downloads, "BrivinixLibrary-" + version + ".exe.download");
            // Removes a leftover partial file from an earlier attempt before the new download
            // writes to the same name.
            TryDelete(temporaryPath);
        }
        catch (Exception ex)
        {
            MessageBox.Show(this, "保存目录不可用：" + ex.Message, "星河入库更新器", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return;
        }
        progress.Value = 0;
        statusLabel.Text = "正在下载到：" + targetPath;
        downloadButton.Enabled = false;
        browseButton.Enabled = false;
        folderBox.Enabled = false;
        cancelButton.Text = "取消下载";
        // A forced update cannot be cancelled once the download has started.
        cancelButton.Enabled = !forcedUpdate;
        downloader = CreateClient();
        downloader.DownloadProgressChanged += delegate (object sender, DownloadProgressChangedEventArgs args)
        {
            // Clamped because setting ProgressBar.Value outside Minimum..Maximum throws.
            progress.Value = Math.Max(0, Math.Min(100, args.ProgressPercentage));
            // Bytes are shown in MiB; when the server sends no length, TotalBytesToReceive is not
            // positive and the total shows as 0.
            statusLabel.Text = String.Format("正在下载 {0}%    {1:F1} MB / {2:F1} MB", args.ProgressPercentage, args.BytesReceived / 1048576.0, args.TotalBytesToReceive > 0 ? args.TotalBytesToReceive / 1048576.0 : 0);
        };
        downloader.DownloadFileCompleted += DownloadCompleted;
        downloader.DownloadFileAsync(new Uri(release.download_url), temporaryPath);
    }

    /// <summary>
    /// Runs when WebClient finishes. Cancellation is checked before error, and each failure path
    /// deletes the staging file and restores the controls.
    /// </summary>
    private void DownloadCompleted (object sender, System.ComponentModel.AsyncCompletedEventArgs args)
    {
        downloader.Dispose();
        downloader = null;
        if (args.Cancelled)
        {
            TryDelete(temporaryPath);
            ResetDownloadUi("下载已取消。");
            return;
        }
        if (args.Error != null)
        {
            TryDelete(temporaryPath);
            ResetDownloadUi("下载失败：" + args.Error.Message);
            return;
        }
        try
        {
            // Only a file that passes the size and header checks moves on to installation.
            ValidateExecutable(temporaryPath);
        }
        catch (Exception ex)
        {
            TryDelete(temporaryPath);
            ResetDownloadUi("写入新版失败：" + ex.Message);
            return;
        }
        progress.Value = 100;
        statusLabel.Text = "下载完成，正在关闭旧版、清理旧文件并启动新版...";
        cancelButton.Enabled = false;
        // FinishUpdate runs on a worker thread because deleting a locked old executable may retry
        // for about 15 seconds.
        Task.Factory.StartNew(FinishUpdate);
    }

    private void FinishUpdate ()
    {
        try
        {
            // The marker receives the UTC time in round-trip "O" format; any failure writing it is
            // ignored and does not stop the install.
            if (!String.IsNullOrWhiteSpace(updateMarker))
            {
                File.WriteAllText(updateMarker, DateTime.UtcNow.ToString("O"));
            }
        }
        catch
        {
        }
        bool deleted = true;
        try
        {
            // 先把新版放到目标旁边，旧版删除后只剩同目录改名。
            string staged = targetPath + ".download";
            // File.Move throws if the destination exists, so any leftover staged file is removed
            // first.
            TryDelete(staged);
            File.Move(temporaryPath, staged);
            // The old file is deleted first only when the target resolves, ignoring case, to the
            // installed executable's full path.
            if (installedTarget && String.Equals(Path.GetFullPath(targetPath), Path.GetFullPath(sourceExecutable), StringComparison.OrdinalIgnoreCase))
            {
                // 必须在启动新版前删掉旧版。
                deleted = DeleteOldExecutableWithRetry(sourceExecutable);
                if (!deleted)
                {
                    throw new IOException("旧安装文件仍被占用，请关闭正在运行的客户端后重试。");
                }
            }
            else
            {
                // Clears an existing file at the versioned name so the final move cannot fail on
                // it.
                TryDelete(targetPath);
            }
            File.Move(staged, targetPath);
            CreateDesktopShortcut(targetPath);
            // Starts the new executable through the shell, with its own folder as the working
            // directory.
            Process.Start(new ProcessStartInfo
            {
                FileName = targetPath,
                UseShellExecute = true,
                WorkingDirectory = Path.GetDirectoryName(targetPath)
            });
            // updateSucceeded is set on the UI thread before Close, so HandleFormClosing lets this
            // close through even for a forced update.
            BeginInvoke(new MethodInvoker(delegate
            {
                updateSucceeded = true;
                statusLabel.Text = deleted ? "新版已启动，旧文件已删除。" : "新版已启动，旧文件将在释放占用后继续清理。";
                Close();
            }));
        }
        catch (Exception ex)
        {
            // On failure the controls are restored for a retry, and the cancel button stays locked
            // if the update is forced.
            BeginInvoke(new MethodInvoker(delegate
            {
                cancelButton.Enabled = !forcedUpdate;
                cancelButton.Text = forcedUpdate ? "必须更新" : "关闭";
                downloadButton.Enabled = true;
                downloadButton.Text = "重新下载并更新";
                statusLabel.Text = "安装失败，可重试：" + ex.Message + "  目标：" + targetPath;
            }));
        }
    }


    /// <summary>
    /// Retries up to 60 times with a 250 ms pause, about 15 seconds in total, while the file is
    /// locked. A blank or missing path counts as already deleted.
    /// </summary>
    private static bool DeleteOldExecutableWithRetry (string path)
    {
        if (String.IsNullOrWhiteSpace(path) || !File.Exists(path))
        {
            return true;
        }
        for (int attempt = 0; attempt < 60; attempt++)
        {
            try
            {
                File.Delete(path);
                return !File.Exists(path);
            }
            catch
            {
                System.Threading.Thread.Sleep(250);
            }
        }
        return false;
    }

    /// <summary>
    /// Appends the path as one Base64 UTF-8 line, without a byte-order mark, to pending-delete.txt
    /// under local application data; any failure is ignored.
    /// </summary>
    private static void QueuePendingDelete (string path)
    {
        if (String.IsNullOrWhiteSpace(path))
        {
            return;
        }
        try
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BrivinixLibrary");
            Directory.CreateDirectory(folder);
            string pending = Path.Combine(folder, "pending-delete.txt");
            string encoded = Convert.ToBase64String(Encoding.UTF8.GetBytes(path));
            File.AppendAllText(pending, encoded + Environment.NewLine, new UTF8Encoding(false));
        }
        catch
        {
        }
    }

    /// <summary>
    /// Creates or overwrites the desktop shortcut through late-bound COM calls on the WScript.Shell
    /// ProgID. It returns quietly if that ProgID is not registered.
    /// </summary>
    private static void CreateDesktopShortcut (string target)
    {
        try
        {
            string desktop = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            string shortcut = Path.Combine(desktop, "星河入库.lnk");
            Type shellType = Type.GetTypeFromProgID("WScript.Shell");
            if (shellType == null) return;
            object shell = Activator.CreateInstance(shellType);
            object link = shellType.InvokeMember("CreateShortcut", BindingFlags.InvokeMethod, null, shell, new object [] { shortcut });
            Type linkType = link.GetType();
            linkType.InvokeMember("TargetPath", BindingFlags.SetProperty, null, link, new object [] { target });
            linkType.InvokeMember("WorkingDirectory", BindingFlags.SetProperty, null, link, new object [] { Path.GetDirectoryName(target) });
            linkType.InvokeMember("Description", BindingFlags.SetProperty, null, link, new object [] { "星河入库 " + CurrentVersion });
            // The ",0" suffix selects the first icon inside the target executable.
            linkType.InvokeMember("IconLocation", BindingFlags.SetProperty, null, link, new object [] { target + ",0" });
            linkType.InvokeMember("Save", BindingFlags.InvokeMethod, null, link, null);
        }
        catch
        {
            // 快捷方式不是启动主程序的前置条件，失败时不影响更新完成。
        }
    }

    /// <summary>
    /// Restores the controls after a cancel or failure. Browsing stays off for an installed target,
    /// whose box remains read-only even though it is re-enabled.
    /// </summary>
    private void ResetDownloadUi (string message)
    {
        statusLabel.Text = message;
        progress.Value = 0;
        downloadButton.Enabled = true;
        browseButton.Enabled = !installedTarget;
        folderBox.Enabled = true;
        cancelButton.Enabled = !forcedUpdate;
        cancelButton.Text = forcedUpdate ? "必须更新" : "关闭";
    }

    /// <summary>
    /// Rejects files smaller than 1 MiB (1048576 bytes). It also rejects files that do not start
    /// with the "MZ" DOS header bytes that every Windows executable begins with.
    /// </summary>
    private static void ValidateExecutable (string path)
    {
        FileInfo info = new FileInfo(path);
        if (!info.Exists || info.Length < 1048576)
        {
            throw new InvalidDataException("下载文件大小异常");
        }
        using (FileStream stream = File.OpenRead(path))
        {
            int first = stream.ReadByte(), second = stream.ReadByte();
            if (first != 0x4d || second != 0x5a) throw new InvalidDataException("下载文件不是有效的 Windows EXE");
        }
    }

    /// <summary>
    /// Keeps only letters, digits, '.', '-' and '_' so the version is usable in a file name: "v4.1
    /// beta/2" becomes "v4.1beta2". A blank or fully stripped value falls back to CurrentVersion.
    /// </summary>
    private static string SafeVersion (string value)
    {
        StringBuilder safe = new StringBuilder();
        string source = String.IsNullOrWhiteSpace(value) ? CurrentVersion : value.Trim();
        for (int i = 0; i < source.Length; i++)
        {
            char current = source [i];
            if (Char.IsLetterOrDigit(current) || current == '.' || current == '-' || current == '_') safe.Append(current);
        }
        return safe.Length == 0 ? CurrentVersion : safe.ToString();
    }

    /// <summary>
    /// Leading v or V is stripped, and an unparsable value counts as 0.0. Version treats missing
    /// parts as lower, so "4.0" compares below "4.0.0", while "v4.1" compares above "4.0.3".
    /// </summary>
    private static int CompareVersions (string left, string right)
    {
        Version a;
        if (!Version.TryParse((left ?? "0").TrimStart('v', 'V'), out a)) a = new Version(0, 0);
        Version b;
        if (!Version.TryParse((right ?? "0").TrimStart('v', 'V'), out b)) b = new Version(0, 0);
        return a.CompareTo(b);
    }

    private static void TryDelete (string path)
    {
        // Errors are swallowed, so callers can use this for cleanup without their own handling.
        try { if (!String.IsNullOrWhiteSpace(path) && File.Exists(path)) File.Delete(path); }
        catch { }
    }
}

internal static class BrivinixUpdater
{
    /// <summary>
    /// Windows Forms dialogs and the COM shortcut call need a single-threaded apartment on the main
    /// thread.
    /// </summary>
    [STAThread]
    private static void Main ()
    {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
        Application.Run(new UpdaterForm());
    }
}
