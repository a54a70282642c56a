/*
 * Runs the main window of a diagnostic tool: on load it picks a UI language from saved settings or
 * the OS culture, loads the matching resource dictionary and server list, and fills the server
 * combo boxes. Most tool buttons disable the controls, run one or more helper routines on the
 * thread pool in sequence, write any exception text into the shared text box, and then toggle the
 * controls back. The MTR button first finds the route hop by hop. It then starts one long-running
 * trace task per hop plus a DNS lookup loop, and refreshes the grid every second until a second
 * click or closing the window cancels the shared token. Methods that may be called off the UI
 * thread marshal their UI work through the Dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Win32;

namespace pelvaNor
{
    public partial class MainWindow
    {
        /// <summary>
        /// Set only by LanguageSwitch to "ru", "eu" or "la"; ActualServerList uses it to choose
        /// which server table to load.
        /// </summary>
        public static string ActiveLanguage { get; private set; }
        /// <summary>
        /// Tool buttons whose IsEnabled is flipped together by ButtonsStatusCheck; it includes
        /// MtrButton, which the MTR handler adjusts by hand around those flips.
        /// </summary>
        private List<Button> _allButtons;
        private List<ComboBox> _allComboBox;
        private List<Button> _allRegionButtons;
        /// <summary>
        /// Static reference to the window, assigned in the constructor so code outside this class
        /// can reach the running instance.
        /// </summary>
        public static MainWindow MainWindowControl;
        /// <summary>
        /// Maps each server name shown in ServerAddrBox to an inner table; the trace and MTR
        /// handlers take the value of the inner table's first entry as the target address.
        /// </summary>
        public static Dictionary<string, Dictionary<int, string>> ServerListArray;
        /// <summary>
        /// Brush for the selected region button; both region brushes are built in OnLoaded and run
        /// vertically from top to bottom.
        /// </summary>
        public static LinearGradientBrush RegionButtonGradient;
        public static LinearGradientBrush RegionButtonDisabledGradient;
        /// <summary>
        /// False while no MTR run is active; the MTR handler reads it to decide whether a click
        /// starts a run or stops the current one.
        /// </summary>
        public bool TraceActive;
        /// <summary>
        /// MaxHop and MaxTasks are zeroed when an MTR run starts and each is incremented once per
        /// hop task started, so after startup both equal the number of hops found.
        /// </summary>
        public int MaxHop;
        public int MaxTasks;
        public string MtrGame;
        public string MtrServer;
        /// <summary>
        /// Ping payload for MTR, rebuilt at each start from the size in MtrBuffer; for example "32"
        /// gives 32 bytes of 'a'.
        /// </summary>
        public byte[] Buffer;
        /// <summary>
        /// Rows bound to TraceGrid, one MtrHopTraceData per discovered hop; the hop tasks, the DNS
        /// loop and GridDataHopRemove all work on these same objects.
        /// </summary>
        public ObservableCollection<MtrHopTraceData> GridTraceData = [];
        /// <summary>
        /// Hop trace tasks of the latest MTR run; btnClose_Click treats a non-empty list as a sign
        /// that TokenSource exists and cancels it.
        /// </summary>
        private List<Task> Tasks = [];
        /// <summary>
        /// One token source per MTR run, shared by the hop tasks, the DNS loop and the one-second
        /// grid refresh loop, so a single Cancel stops all three.
        /// </summary>
        private CancellationTokenSource TokenSource;
        /// <summary>
        /// TTL to responding address (or "noresponse") collected during route discovery, cleared at
        /// each MTR start.
        /// </summary>
        private readonly Dictionary<int, string> HopData = new();

        public MainWindow()
        {
            try
            {
                // If the XAML fails to load, the catch shows a message and ends the process with
                // exit code 0, so no further code runs against a half-built window.
                InitializeComponent();
            }
            catch (Exception)
            {
                MessageBox.Show("Initialization error." + Environment.NewLine + "Net Framework could be damaged.",
                    "Error!");
                Environment.Exit(0);
            }

            MainWindowControl = this;
            // Language setup and control lists need the named XAML elements, so they wait for the
            // Loaded event instead of running in the constructor.
            Loaded += OnLoaded;
        }
        

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            TraceGrid.ItemsSource = GridTraceData;
            // These three lists fix which controls the status toggles flip; a control left out of
            // a list is not disabled while a tool runs.
            _allButtons =
            [
                SystemInfoButton, PortTestButton, TracertButton, CleanCacheButton,
                DataCollectButton, MsInfoButton, MtrButton, TcpTuneButton, SaveFileButton
            ];

            _allComboBox =
            [
                ServerlistBox, ServerAddrBox, CleanOptionBox
            ];

            _allRegionButtons =
            [
                RegionRu, RegionEu, RegionLa
            ];
            
            RegionButtonGradient = new LinearGradientBrush
            {
                StartPoint = new Point(0.5, 0),
                EndPoint = new Point(0.5, 1),

            };
            // The selected region button uses the gradient with stops at offsets 0.0 and 1.0
            // below; the disabled brush further down uses the same layout with other colours.
            RegionButtonGradient.GradientStops.Add(new GradientStop(
                (Color)ColorConverter.ConvertFromString("#FFC400"),
                0.0));
            RegionButtonGradient.GradientStops.Add(new GradientStop(
                (Color)ColorConverter.ConvertFromString("#CE9D26"),
                1.0));

            RegionButtonDisabledGradient = new LinearGradientBrush
            {
                StartPoint = new Point(0.5, 0),
                EndPoint = new Point(0.5, 1),

            };
            RegionButtonDisabledGradient.GradientStops.Add(new GradientStop(
                (Color)ColorConverter.ConvertFromString("#046380"),
                0.0));
            RegionButtonDisabledGradient.GradientStops.Add(new GradientStop(
                (Color)ColorConverter.ConvertFromString("#04556e"),
                1.0));
            
            // "none" means no choice has been saved yet, so the OS culture decides; "ru", "eu" and
            // "la" are applied directly, and any other value, null included, leaves the language
            // unset.
            var savedLang = Properties.Settings.Default["DefaultLanguage"] as string;
            switch (savedLang)
            {
                case "none":
                    CheckLocale();
                    break;
                case "ru":
                case "eu" or "la":
                    LanguageSwitch(savedLang);
                    break;
            }
        }

        private void CheckLocale()
        {
            // Only the three cultures listed map to the "ru" set; every other culture falls back
            // to "eu", so "la" is reached only through a saved setting or a click.
            var curLocale = System.Globalization.CultureInfo.CurrentUICulture.Name;

            switch (curLocale)
            {
                case "ru-RU":
                case "uk-UA":
                case "hy-AM":
                    LanguageSwitch("ru");
                    break;
                default:
                    LanguageSwitch("eu");
                    break;
            }
        }

        private void UpdateWindow()
        {
            // Called from background threads too; in that case Invoke runs the layout pass
            // synchronously on the UI thread and the caller waits for it.
            if (Dispatcher is not null && !Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(() => Application.Current.MainWindow?.UpdateLayout());
                return;
            }

            Application.Current.MainWindow?.UpdateLayout();
        }

        /// <summary>
        /// Loads the server table for the game name shown in ServerlistBox and the active language;
        /// any other language value leaves ServerListArray as it was.
        /// </summary>
        private void ActualServerList()
        {
            var gamename = GameButtonText();
            switch (ActiveLanguage)
            {
                case "ru":
                    ServerListArray = ServersRu.ServerListGet(gamename);
                    break;
                case "eu":
                    ServerListArray = ServersEu.ServerListGet(gamename);
                    break;
                case "la":
                    ServerListArray = ServersLa.ServerListGet(gamename);
                    break;
            }
        }

        private void RegionTextColor(string region)
        {
            // All three region buttons are first reset to the disabled brush, so only the chosen
            // region keeps the highlight; an unknown region leaves none highlighted.
            foreach (var button in _allRegionButtons)
                button.Background = RegionButtonDisabledGradient;

            switch (region)
            {
                case "ru":
                    RegionRu.Background = RegionButtonGradient;
                    break;
                case "eu":
                    RegionEu.Background = RegionButtonGradient;
                    break;
                case "la":
                    RegionLa.Background = RegionButtonGradient;
                    break;
            }

            UpdateWindow();
        }

        /// <summary>
        /// Switches the UI language: it swaps the language resource dictionary, records
        /// ActiveLanguage, highlights the region button, then resets the game selection and reloads
        /// the server list and address box for the new region.
        /// </summary>
        private void LanguageSwitch(string region)
        {
            var dict = new ResourceDictionary();
            switch (region)
            {
                case "ru":
                    dict.Source = new Uri("Resources/Language/lang.ru-RU.xaml", UriKind.Relative);
                    ActiveLanguage = "ru";
                    RegionTextColor("ru");
                    break;
                case "eu":
                    dict.Source = new Uri("Resources/Language/lang.eu-US.xaml", UriKind.Relative);
                    ActiveLanguage = "eu";
                    RegionTextColor("eu");
                    break;
                case "la":
                    dict.Source = new Uri("Resources/Language/lang.la-MX.xaml", UriKind.Relative);
                    ActiveLanguage = "la";
                    RegionTextColor("la");
                    break;
            }

            // Finds the language dictionary loaded before by its Source prefix, so switching
            // replaces it instead of stacking several language dictionaries in the merged list.
            var oldDictionary = Application
                .Current
                .Resources
                .MergedDictionaries
                .Where(d => d.Source != null && d.Source.OriginalString.StartsWith("Resources/Language/lang."))
                .FirstOrDefault();

            if (oldDictionary != null)
            {
                Application.Current.Resources.MergedDictionaries.Remove(oldDictionary);
                Application.Current.Resources.MergedDictionaries.Add(dict);
            }

            else
                Application.Current.Resources.MergedDictionaries.Add(dict);

            UpdateWindow();

            // The game list is reset to its first entry before ActualServerList reads its text, so
            // the server table loaded matches that entry.
            ServerlistBox.SelectedIndex = 0;

            ActualServerList();

            ServerAddrBox.Items.Clear();
            // Address box entries are the keys of ServerListArray, so the name later read from
            // ServerAddrBox.Text can be used to index the table.
            foreach (var pair in ServerListArray)
                ServerAddrBox.Items.Add(pair.Key);
            ServerAddrBox.SelectedIndex = 0;

            TextBox1.Clear();
            AppendTextbox("Ready!");
        }

        /// <summary>
        /// Each region button saves its code as DefaultLanguage before switching, so OnLoaded
        /// applies that region on the next start.
        /// </summary>
        private void RegionRu_click(object sender, EventArgs e)
        {
            Properties.Settings.Default["DefaultLanguage"] = "ru";
            Properties.Settings.Default.Save();

            LanguageSwitch("ru");
        }

        private void RegionEu_click(object sender, EventArgs e)
        {
            Properties.Settings.Default["DefaultLanguage"] = "eu";
            Properties.Settings.Default.Save();

            LanguageSwitch("eu");
        }

        private void RegionLa_click(object sender, EventArgs e)
        {
            Properties.Settings.Default["DefaultLanguage"] = "la";
            Properties.Settings.Default.Save();

            LanguageSwitch("la");
        }

        /// <summary>
        /// Runs when the game selection changes; it reloads the table for the current language and
        /// repopulates the address box, selecting its first entry.
        /// </summary>
        private void ServerlistBoxOnSelected(object sender, EventArgs e)
        {
            ActualServerList();

            ServerAddrBox.Items.Clear();
            foreach (var pair in ServerListArray)
                ServerAddrBox.Items.Add(pair.Key);
            ServerAddrBox.SelectedIndex = 0;
        }

        private void Window_StateChanged(object sender, EventArgs e)
        {
            // A maximized window gets a 4-unit border and a normal one a 1-unit border; the
            // maximize button's text switches between "2" and "1" to match.
            BorderThickness = WindowState == WindowState.Maximized ? new Thickness(4) : new Thickness(1);
            BtnMaximize.Content = WindowState == WindowState.Maximized ? "2" : "1";
        }
        
        /// <summary>
        /// Callable from the worker routines; off the UI thread the append is made through
        /// Dispatcher.Invoke, which blocks until the text is added.
        /// </summary>
        public void AppendTextbox(string text)
        {
            if (Dispatcher is not null && !Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(() => TextBox1.AppendText(text));
                return;
            }

            TextBox1.AppendText(text);
        }

        private string GameButtonText()
        {
            // Reading ServerlistBox.Text needs the UI thread, so a background caller gets the
            // value back through Invoke.
            if (Dispatcher is not null && !Dispatcher.CheckAccess())
                return Dispatcher.Invoke(() => ServerlistBox.Text);

            return ServerlistBox.Text;
        }

        /// <summary>
        /// Flips each button's IsEnabled rather than setting it, so calls must come in pairs: one
        /// before a tool runs and one after, on every exit path that follows the first call.
        /// </summary>
        private void ButtonsStatusCheck()
        {
            if (Dispatcher is not null && !Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(() =>
                {
                    foreach (var button in _allButtons)
                        button.IsEnabled = !button.IsEnabled;
                });
                return;
            }

            foreach (var button in _allButtons)
                button.IsEnabled = !button.IsEnabled;
        }

        /// <summary>
        /// Flips the combo boxes and region buttons the same way, so selection and language can't
        /// change during a trace, MTR run or data collection; the calls must also be paired.
        /// </summary>
        private void ComboBoxStatusCheck()
        {
            if (Dispatcher is not null && !Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(() =>
                {
                    foreach (var box in _allComboBox)
                        box.IsEnabled = !box.IsEnabled;
                    foreach (var button in _allRegionButtons)
                        button.IsEnabled = !button.IsEnabled;
                });
                return;
            }

            foreach (var box in _allComboBox)
                box.IsEnabled = !box.IsEnabled;

            foreach (var button in _allRegionButtons)
                button.IsEnabled = !button.IsEnabled;
        }


        private async void SystemInfo_Click(object sender, EventArgs e)
        {
            // The result text box is shown and cleared, the busy indicator shown and the buttons
            // disabled before the background work starts.
            TextGridCheck("textbox");
            CircleProgressBar.Visibility = Visibility.Visible;
            TextBox1.Clear();
            ButtonsStatusCheck();

            try
            {
                // Each of the three steps has its own try, so a failure in one writes its message
                // and the next step still runs; a blank line separates the sections.
                await Task.Run(SystemInformation.SystemInfo);
            }
            catch (Exception exception)
            {
                AppendTextbox(exception.Message + Environment.NewLine);
            }

            AppendTextbox(Environment.NewLine);

            try
            {
                await Task.Run(Disks.DisksInfo);
            }
            catch (Exception exception)
            {
                AppendTextbox(exception.Message + Environment.NewLine);
            }

            AppendTextbox(Environment.NewLine);

            try
            {
                await Task.Run(SysProcesses.GetProcessList);
            }

            catch (Exception exception)
            {
                AppendTextbox(exception.Message + Environment.NewLine);
            }

            CircleProgressBar.Visibility = Visibility.Hidden;
            ButtonsStatusCheck();
        }


        private async void PortTestButton_Click(object sender, EventArgs e)
        {
            TextGridCheck("textbox");
            // For this one game name the handler writes a fixed message and returns before the
            // buttons are toggled, so no re-enable call is needed.
            if (ServerlistBox.Text == "Crowfall")
            {
                TextBox1.Clear();
                AppendTextbox("Для игры Crowfall проверка портов недоступна.");
                return;
            }
            
            CircleProgressBar.Visibility = Visibility.Visible;
            TextBox1.Clear();
            ButtonsStatusCheck();

            // The game name is read on the UI thread before Task.Run, so the worker gets a plain
            // string instead of reading the combo box.
            var game = GameButtonText();
            
            try
            {
                await Task.Run(() => PortTest.CheckPorts(game));
            }

            catch (Exception exception)
            {
                AppendTextbox(exception.Message + Environment.NewLine);
            }

            CircleProgressBar.Visibility = Visibility.Hidden;
            ButtonsStatusCheck();
        }


        private async void TracertButton_Click(object sender, EventArgs e)
        {
            TextGridCheck("textbox");
            CircleProgressBar.Visibility = Visibility.Visible;
            TextBox1.Clear();
            ButtonsStatusCheck();
            // The combo boxes are locked as well, so the game and server read below stay the same
            // for the three steps.
            ComboBoxStatusCheck();

            var game = GameButtonText();
            var server = ServerAddrBox.Text;

            // The selected name must be a key of ServerListArray; the target is the value of its
            // inner table's first entry in enumeration order.
            var serverIp = ServerListArray[server].ElementAt(0).Value;

            try
            {
                // The three steps run in order and each has its own try, so a failed address
                // lookup or trace still lets the next step run.
                await Task.Run(InnTrace.ExtIpAddress);
            }
            catch (Exception exception)
            {
                AppendTextbox(exception.Message + Environment.NewLine);
            }

            try
            {
                await Task.Run(() => InnTrace.Traceroute(serverIp, game, server));
            }

            catch (Exception exception)
            {
                AppendTextbox(exception.Message + Environment.NewLine);
            }

            try
            {
                await Task.Run(InnTrace.InnBacktrace);
            }
            catch (Exception exception)
            {
                AppendTextbox(exception.Message + Environment.NewLine);
            }

            CircleProgressBar.Visibility = Visibility.Hidden;
            ButtonsStatusCheck();
            ComboBoxStatusCheck();
        }


        private async void DataCollectButton_Click(object sender, EventArgs e)
        {
            TextGridCheck("textbox");
            CircleProgressBar.Visibility = Visibility.Visible;
            TextBox1.Clear();
            ButtonsStatusCheck();
            ComboBoxStatusCheck();

            var game = GameButtonText();
            try
            {
                // Collect receives the whole table for the current region together with the game
                // name.
                await Task.Run(() => DataCollection.Collect(ServerListArray, game));
            }
            catch (Exception exception)
            {
                AppendTextbox(exception.Message + Environment.NewLine);
            }

            try
            {
                // The text box, holding everything written so far, is saved as UTF-8 to
                // sup4game_log.txt in a sup4game folder under the temp path, replacing any earlier
                // file, before ZipData runs.
                using (var outputFile = new StreamWriter(
                           Path.Combine(Path.GetTempPath(), "sup4game") +
                           @"\sup4game_log.txt", false, Encoding.UTF8))
                    outputFile.Write(TextBox1.Text);
            }
            catch (Exception exception)
            {
                AppendTextbox(exception.Message + Environment.NewLine);
            }

            try
            {
                // Awaited to its end, so the buttons come back only after the archive and cleanup.
                await Task.Run(DataCollection.ZipData);
            }
            catch (Exception exception)
            {
                AppendTextbox(exception.Message + Environment.NewLine);
            }


            CircleProgressBar.Visibility = Visibility.Hidden;
            ButtonsStatusCheck();
            ComboBoxStatusCheck();
        }


        private async void CleanCache_Click(object sender, EventArgs e)
        {
            TextGridCheck("textbox");
            TextBox1.Clear();
            CircleProgressBar.Visibility = Visibility.Visible;
            ButtonsStatusCheck();

            // The option text picks the branch: "Ciber" and "Wall" run fixed routines, and any
            // other value is handed to CleanCacheFolder as its argument.
            var choice = CleanOptionBox.Text;

            switch (choice)
            {
                case "Ciber":
                    try
                    {
                        // Services are searched before the registry; after both, ScInpoutCount and
                        // RegInpoutCount decide between the restart notice and the nothing-found
                        // notice.
                        await Task.Run(ScInpout.SearchServices);
                    }
                    catch (Exception exception)
                    {
                        AppendTextbox(exception.Message + Environment.NewLine);
                    }

                    AppendTextbox(Environment.NewLine);

                    try
                    {
                        await Task.Run(RegInpout.RegSearch);
                    }
                    catch (Exception exception)
                    {
                        AppendTextbox(exception.Message + Environment.NewLine);
                    }

                    // Resource lookups use ?.ToString(), so a missing key appends only the newline
                    // or the single space instead of throwing.
                    AppendTextbox(
                        Environment.NewLine +
                        (Application.Current.Resources["CleanComplete"])?.ToString());

                    if (ScInpout.ScInpoutCount != 0 || RegInpout.RegInpoutCount != 0)
                        AppendTextbox(" " +
                                      (Application.Current.Resources["SysRestartNeeded"])?.ToString());
                    else
                        AppendTextbox(" " +
                                      (Application.Current.Resources["ProblemNotFound"])?.ToString());

                    break;

                case "Wall":
                    try
                    {
                        // The completion message sits inside the try, so if WallHackClear throws
                        // only the exception text is written and the Counter check is skipped.
                        await Task.Run(WallHack.WallHackClear);
                        AppendTextbox(
                            Environment.NewLine +
                            (Application.Current.Resources["CleanComplete"])?.ToString());
                        if (WallHack.Counter != 0)
                            AppendTextbox(" " +
                                          (Application.Current.Resources["SysRestartNeeded"])?.ToString());
                        else
                            AppendTextbox(" " +
                                          (Application.Current.Resources["ProblemNotFound"])?.ToString());
                    }
                    catch (Exception exception)
                    {
                        AppendTextbox(exception.Message + Environment.NewLine);
                    }

                    break;

                default:
                    try
                    {
                        // JalrevikKill runs first so the cache folder is no longer held open when
                        // CleanCacheFolder deletes from it.
                        await Task.Run(JalrevikCache.JalrevikKill);
                    }
                    catch (Exception exception)
                    {
                        AppendTextbox(exception.Message + Environment.NewLine);
                    }

                    try
                    {
                        // A new JalrevikCache instance is made for each run and given the chosen
                        // option text.
                        await Task.Run(() => { new JalrevikCache().CleanCacheFolder(choice); });
                    }
                    catch (Exception exception)
                    {
                        AppendTextbox(exception.Message + Environment.NewLine);
                    }

                    break;
            }

            CircleProgressBar.Visibility = Visibility.Hidden;
            ButtonsStatusCheck();
        }


        private async void MsInfoButton_Click(object sender, EventArgs e)
        {
            TextGridCheck("textbox");
            CircleProgressBar.Visibility = Visibility.Visible;
            TextBox1.Clear();
            ButtonsStatusCheck();

            try
            {
                // The routine runs on a new MsInfo instance on the thread pool; any exception text
                // goes to the text box.
                await Task.Run(new MsInfo().MsInfo32);
            }
            catch (Exception exception)
            {
                AppendTextbox(exception.Message + Environment.NewLine);
            }

            CircleProgressBar.Visibility = Visibility.Hidden;
            ButtonsStatusCheck();
        }


        private async void MtrButton_Click(object sender, EventArgs e)
        {
            // One handler serves both start and stop: TraceActive false starts a run, true cancels
            // it. While a run is active, the first invocation stays in its refresh loop below.
            TextGridCheck("mtr");
            if (!TraceActive)
            {
                // Convert.ToInt32 parses the buffer size typed in MtrBuffer; this happens before
                // any control is disabled or TraceActive is set.
                Buffer = Encoding.ASCII.GetBytes("".PadRight(Convert.ToInt32(MtrBuffer.Text), 'a'));
                TokenSource = new CancellationTokenSource();
                TraceActive = true;

                var game = GameButtonText();
                var server = ServerAddrBox.Text;
                // The game and server are stored in MtrGame and MtrServer, so they stay available
                // for the length of the run after the combo boxes are locked.
                var serverIp = ServerListArray[server].ElementAt(0).Value;

                MtrGame = game;
                MtrServer = server;

                CircleProgressBar.Visibility = Visibility.Visible;
                ButtonsStatusCheck();
                ComboBoxStatusCheck();

                // Counters, task list, grid rows and hop table are all reset, so nothing from the
                // last run remains when this one starts.
                MaxHop = 0;
                MaxTasks = 0;

                Tasks.Clear();
                GridTraceData.Clear();
                HopData.Clear();

                using var pingSender = new Ping();
                var options = new PingOptions
                {
                    Ttl = 1,
                    DontFragment = true
                };

                // TTL starts at 1 and rises by one after each reply, so each ping expires one
                // router further out. The loop stops at the first Success or after 30 hops. Each
                // ping waits up to 1000 ms.
                for (var ttl = 1; ttl <= 30; ttl++)
                {
                    try
                    {
                        var reply = await pingSender.SendPingAsync(serverIp, 1000, Buffer, options);
                        var address = reply?.Address != null && reply.Address?.ToString() != "0.0.0.0"
                            ? reply.Address?.ToString()
                            : "noresponse";

                        HopData.Add(ttl, address);

                        options.Ttl += 1;
                        if (reply is { Status: IPStatus.Success })
                        {
                            break;
                        }
                    }
                    catch (Exception exception)
                    {
                        // On failure the run is undone: the flag is cleared, the paired toggles
                        // re-enable the controls, including MtrButton, and the label returns to
                        // "MTR".
                        TraceActive = false;
                        CircleProgressBar.Visibility = Visibility.Hidden;
                        ButtonsStatusCheck();
                        ComboBoxStatusCheck();
                        MtrButton.Content = "MTR";

                        MessageBox.Show(exception.Message);
                        return;
                    }
                }

                // Each hop gets its row in the grid before its task is created, and the lambda
                // captures that row and hop, so each task updates only its own row.
                foreach (var hop in HopData)
                {
                    var hopTraceData = new MtrHopTraceData();
                    GridTraceData.Add(hopTraceData);

                    // Tasks are created unstarted with LongRunning, so each is queued on its own
                    // thread when started in the loop below.
                    var tr = new Task(() =>
                        hopTraceData.Trace(hop.Key, hop.Value, serverIp, TokenSource.Token), TaskCreationOptions.LongRunning);
                    Tasks.Add(tr);
                }

                try
                {
                    foreach (var t in Tasks)
                    {
                        t.Start();
                        // MaxHop and MaxTasks rise only after Start succeeds, so if a start throws
                        // they count only the tasks already running.
                        MaxHop += 1;
                        MaxTasks += 1;
                    }
                }

                catch (Exception exception)
                {
                    TraceActive = false;
                    CircleProgressBar.Visibility = Visibility.Hidden;
                    ButtonsStatusCheck();
                    ComboBoxStatusCheck();
                    MtrButton.Content = "MTR";

                    MessageBox.Show(exception.Message);
                    return;
                }

                CircleProgressBar.Visibility = Visibility.Hidden;
                // After a one-second pause the grid is sorted by HopTtl in ascending order, and
                // the DNS loop is started on the same token.
                await Task.Delay(1000);
                
                TraceGrid.Items.SortDescriptions.Add(new SortDescription("HopTtl", ListSortDirection.Ascending));
                var dnsresolver = new Task(() => DnsNameResolve(TokenSource.Token), TaskCreationOptions.LongRunning);
                
                try
                {
                    dnsresolver.Start();
                }
                catch
                {
                    // ignored
                }
                
                // MtrButton was disabled by the earlier toggle; it is turned back on here with the
                // stop label so the next click can reach the else branch.
                MtrButton.Content = (Application.Current.Resources["MtrButtonStop"]);
                MtrButton.IsEnabled = true;

                // The grid is refreshed each second so row values changed by the hop tasks become
                // visible; the loop ends on the first tick after TokenSource is cancelled.
                do
                {
                    TraceGrid.Items.Refresh();
                    await Task.Delay(1000);
                } while (!TokenSource.Token.IsCancellationRequested);
            }

            else
            {
                // Cancelling stops the hop tasks, the DNS loop and the refresh loop of the first
                // invocation together.
                TokenSource.Cancel();
                // MtrButton is set false before ButtonsStatusCheck flips it, so it ends enabled
                // like the other buttons; without this line the flip would leave it disabled.
                MtrButton.IsEnabled = false;
                TraceActive = false;

                TraceGrid.Items.Refresh();
                ButtonsStatusCheck();
                ComboBoxStatusCheck();
                MtrButton.Content = "MTR";
            }
        }


        /// <summary>
        /// Every five seconds it tries to resolve the host of each row that has an address but no
        /// name yet. A failed lookup is ignored and leaves Name empty, so the row is tried again on
        /// the next pass.
        /// </summary>
        private async void DnsNameResolve(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                try
                {
                    // Cancellation makes Task.Delay throw; the exception is swallowed, so one more
                    // pass runs before the while condition ends the loop.
                    await Task.Delay(5000, token);
                }
                catch (Exception)
                {
                    // ignored
                }

                // The rows are copied on the UI thread, which removes and clears them while this
                // loop runs. A single row has none before it to compare, so it is looked up at once.
                var rows = Dispatcher.Invoke(() => GridTraceData.ToList());
                // With two or more rows, names are looked up only when the last two rows hold
                // different hosts; with fewer than two rows the lookup always runs.
                if (rows.Count < 2 || rows[rows.Count - 1].Host !=
                    rows[rows.Count - 2].Host)
                    foreach (var hop in rows)
                        if (hop.Host != "No response from host" &&
                            !string.IsNullOrEmpty(hop.Host) &&
                            string.IsNullOrEmpty(hop.Name))
                            try
                            {
                                // HostName from the DNS entry is written straight onto the row
                                // object; the grid shows it on its next one-second refresh.
                                hop.Name = (await Dns.GetHostEntryAsync(hop.Host)).HostName;
                            }
                            catch
                            {
                                // ignored
                            }
            }
        }


        /// <summary>
        /// Removes the last row of the MTR grid, marshalling to the UI thread when called from
        /// elsewhere; Last() throws on an empty collection, so at least one row must exist.
        /// </summary>
        public void GridDataHopRemove()
        {
            if (Dispatcher is not null && !Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(() =>
                {
                    GridTraceData.Remove(GridTraceData.Last());
                });
                return;
            }

            GridTraceData.Remove(GridTraceData.Last());
        }


        /// <summary>
        /// Switches between the text box and the MTR grid, so only one of them is visible; nothing
        /// changes when the requested view is already shown.
        /// </summary>
        private void TextGridCheck(string status)
        {
            switch (status)
            {
                case "textbox":
                    if (TextBox1.Visibility == Visibility.Hidden)
                    {
                        TextBox1.Visibility = Visibility.Visible;
                        TraceGrid.Visibility = Visibility.Hidden;
                    }
                    break;
                
                case "mtr":
                    if (TraceGrid.Visibility == Visibility.Hidden)
                    {
                        TextBox1.Visibility = Visibility.Hidden;
                        TraceGrid.Visibility = Visibility.Visible;
                    }
                    break;
            }
        }
        
        
        private async void TcpTuneButton_Click(object sender, EventArgs e)
        {
            TextGridCheck("textbox");
            CircleProgressBar.Visibility = Visibility.Visible;
            TextBox1.Clear();
            ButtonsStatusCheck();

            try
            {
                // TcpAckNoDelay's Counter is read only after the task ends; a non-zero value
                // appends the tuning message and the restart notice, and zero appends the
                // not-needed message.
                await Task.Run(TcpAckDelay.TcpAckNoDelay);
            }
            catch (Exception exception)
            {
                AppendTextbox(exception.Message + Environment.NewLine);
            }

            CircleProgressBar.Visibility = Visibility.Hidden;
            ButtonsStatusCheck();

            if (TcpAckDelay.Counter != 0)
                AppendTextbox((Application.Current.Resources["CustomTune"])?.ToString() + " " +
                              (Application.Current.Resources["SysRestartNeeded"])?.ToString());
            else
                AppendTextbox(Application.Current.Resources["CustomTuneDontNeeded"] as string);
        }
        
        
        private void SaveFileButton_Click(object sender, EventArgs e)
        {
            // What is saved depends on the visible view: the text box as a plain text file, or
            // else the MTR grid through MtrSaveTrace.
            if (TextBox1.Visibility == Visibility.Visible)
            {
                var dialog = new SaveFileDialog
                {
                    Filter = "Text file (*.txt)|*.txt", // Filter files by extension
                    InitialDirectory = AppDomain.CurrentDomain.BaseDirectory,
                    FileName = "brinedex_supp"
                };

                var result = dialog.ShowDialog();

                if (result == true)
                    try
                    {
                        // File.CreateText replaces any existing file of the chosen name; a write
                        // failure appends the localized SaveFileError text instead of showing the
                        // exception.
                        using (var sw = File.CreateText(dialog.FileName))
                        {
                            sw.Write(TextBox1.Text);
                        }
                    }
                    catch (Exception)
                    {
                        AppendTextbox(Application.Current.Resources["SaveFileError"] as string);
                    }
            }
            else
            {
                // The column headers are passed by ref together with the bound rows, so the saved
                // trace uses the grid's current column titles.
                var columns = TraceGrid.Columns.ToList().Select(column => column.Header).ToList();

                try
                {
                    MtrSaveTrace.SaveTrace(ref columns, ref GridTraceData);
                }
                catch (Exception exception)
                {
                    MessageBox.Show(exception.Message);
                }
            }
            
        }
        

        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            // DragMove lets the window be dragged by the element this handler is attached to,
            // since the title bar is drawn by the window itself.
            DragMove();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Tasks is non-empty only after an MTR run has created TokenSource, so the check keeps
            // Cancel from running on a null source before the process exits with code 0.
            if (Tasks.Count != 0) TokenSource.Cancel();
            Environment.Exit(0);
        }

        private void btnMaximize_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState == WindowState.Normal ? WindowState.Maximized : WindowState.Normal;
        }

        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void TitleDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only a double click toggles between normal and maximized, the same switch the
            // maximize button makes; a single click does nothing.
            if (e.ClickCount == 2)
            {
                WindowState = WindowState == WindowState.Normal ? WindowState.Maximized : WindowState.Normal;
            }
        }
    }
}
