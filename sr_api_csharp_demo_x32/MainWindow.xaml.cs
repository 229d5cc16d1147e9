/*
 * Drives a WPF demo window for a DRAVANIA sensor: buttons initialize the library, connect one
 * sensor, load a parameter file, apply region-of-interest and exposure settings, and start either
 * live-image or profile capture. The registered callbacks copy each delivered frame into static
 * buffers and set livValid or profValid to 1. Two endless threads started in the constructor poll
 * those flags, downsample and scale the data into frozen bitmaps, hand them to the Image controls
 * through the dispatcher, and reset the flag to 0. A 250 ms DispatcherTimer polls the connection
 * state, the input bits and the heartbeat counts set by the status callback, and colors the
 * indicator rectangles. Capture needs the API initialized and a sensor connected first, and
 * setup_Click computes the divX and divY divisors that both display threads use.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using System.IO;

using SyreLor;

namespace CSharp_UI
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Upper bounds for the shared buffers. Each live buffer holds 2880 × 752 = 2,165,760
        /// samples. Each profile buffer holds 5000 × 1204 = 6,020,000 shorts, about 12 MB, and six
        /// such arrays are allocated. A frame whose height × width exceeds these counts cannot be
        /// copied by the callbacks.
        /// </summary>
        public const int
            livImgMaxHeight = 2880, livImgMaxWidth = 752,
            profMaxHeight = 5000, profMaxWidth = 1204;

        /// <summary>
        /// Two directory levels above the working directory, used as the base of resource paths
        /// when exeApiFlag is false. For example, a working directory ending in \proj\bin\Debug
        /// gives the folder ending in \proj.
        /// </summary>
        string projectDir = Directory.GetParent(Directory.GetCurrentDirectory()).Parent.FullName;

        private static System.Windows.Controls.Image img = new System.Windows.Controls.Image();
        /// <summary>
        /// State of the live-frame handshake between callBk_LiveImage and display_imageThread.
        /// livValid 0 lets the callback store a frame, and 1 means a frame is waiting for display.
        /// Because the fields are volatile, each thread sees the other's latest writes to them.
        /// </summary>
        public static volatile int livWidth = 0, livHeight = 0, livStartX = 0, livValid = 0;
        /// <summary>
        /// Raw live frame as the callback stores it, row-major with livWidth samples per row.
        /// </summary>
        public static short[] Imagedata = new short[livImgMaxHeight * livImgMaxWidth];
        /// <summary>
        /// 8-bit downsampled copy that display_imageThread fills and passes as Gray8 pixels. It is
        /// sized for a full frame because divX and divY are never below 1.
        /// </summary>
        public static byte[] Imagedatacp = new byte[livImgMaxHeight * livImgMaxWidth];
        /// <summary>
        /// Profile, intensity and llt channels from callBk_default, each row-major with profWidth
        /// values per row.
        /// </summary>
        public static short[] profData = new short[profMaxHeight * profMaxWidth];
        public static short[] intensData = new short[profMaxHeight * profMaxWidth];
        public static short[] lltData = new short[profMaxHeight * profMaxWidth];

        /// <summary>
        /// Column-decimated and rescaled copies that display_profileThread builds and renders as
        /// Gray16 bitmaps.
        /// </summary>
        public static short[] profDatacp = new short[profMaxHeight * profMaxWidth];
        public static short[] intensDatacp = new short[profMaxHeight * profMaxWidth];
        public static short[] lltDatacp = new short[profMaxHeight * profMaxWidth];

        /// <summary>
        /// The same 0/1 handshake as livValid, here between callBk_default and
        /// display_profileThread.
        /// </summary>
        public static volatile int
            profWidth = 0, profHeight = 0, profStartX = 0, profValid = 0;
        /// <summary>
        /// Heartbeat counter that statusHandle increments on each PONG message.
        /// dispatcherTimer_Tick compares it with alivecnt1 to see whether new PONGs have arrived
        /// since the last tick.
        /// </summary>
        public static int alivecnt = 0;
        public static bool alive = false;
        /// <summary>
        /// Blink state of the heartbeat indicator rectangle11, toggled on every tick while the
        /// sensor answers.
        /// </summary>
        public static bool aliveevent = false;
        public static int alivecnt1 = 0;
        /// <summary>
        /// Number of consecutive 250 ms ticks in which alivecnt did not change.
        /// </summary>
        public static int alivetout = 0;
        public static int config_var = 0;

        // configuration parameters
        public static int gainEnable = 0, gain = 0;
        /// <summary>
        /// These flags become true once the user applies ROI or exposure on the setup page. The
        /// capture handlers then send the stored values again instead of using the sensor size or
        /// reading the exposure back.
        /// </summary>
        public static bool roiSet = false, expSet = false;
        private static int SensorId = 0, SensorId1 = 0, SensorId2 = 0;
        /// <summary>
        /// Column and row decimation factors for display. setup_Click sets them to powers of two so
        /// that the shown image fits MaxDispX × MaxDispY (376 × 240). A value of 1 means every
        /// pixel is used.
        /// </summary>
        public static int divX = 1, divY = 1, MaxDispX = 376, MaxDispY = 240;

        /// <summary>
        /// The delegates are held in fields so the same instances passed to DRAVANIA.init and
        /// registerUserCB stay referenced for as long as the window exists.
        /// </summary>
        DRAVANIA.StatusCB statuscb = statusHandle;
        DRAVANIA.CBFunc CB_liveimg = callBk_LiveImage;
        DRAVANIA.CBFuncDefaultMode CB_default = callBk_default;

        /// <summary>
        /// Accepts a live frame only when the previous one has been displayed (livValid 0), so
        /// frames that arrive while the display thread is busy are dropped. It copies height ×
        /// width samples, and Array.Copy throws if that count exceeds data's length or Imagedata's
        /// 2,165,760 slots. The method returns 0 in every case.
        /// </summary>
        public static int callBk_LiveImage(int SensorId, int dattyp, int startX, int height, int width, ref short[] data)
        {
            if (livValid == 0)
            {
                // A new zero-filled array replaces Imagedata for every accepted frame, so any slot
                // beyond height × width reads as 0.
                Imagedata = Enumerable.ToArray(Enumerable.Repeat((short)0, livImgMaxHeight * livImgMaxWidth));
                Array.Copy(data, Imagedata, height * width);
                livWidth = width;
                livHeight = height;
                livStartX = startX;
                // The flag is written after the samples and dimensions. As a volatile write, it
                // cannot move ahead of them, so the display thread finds the dimensions set once
                // it sees 1.
                livValid = 1;
            }
            return 0;
        }

        /// <summary>
        /// Stores one frame of profile, intensity and llt data, each height × width values, when
        /// profValid is 0. Otherwise the frame is dropped. numExtData and extData are not read, and
        /// the return value is always 0.
        /// </summary>
        public static int callBk_default(int sensorId, int dattyp, int startX, int height, int width,
            ref short[] profile, ref short[] intensity, ref short[] llt, int numExtData, ref int[] extData)
        {
            if (profValid == 0)
            {
                // Swaps in a new zero-filled profDatacp of full capacity. The three copies below
                // go into profData, intensData and lltData.
                profDatacp = Enumerable.ToArray(Enumerable.Repeat((short)0, profMaxHeight * profMaxWidth));
                Array.Copy(profile, profData, height * width);
                Array.Copy(intensity, intensData, height * width);
                Array.Copy(llt, lltData, height * width);
                profWidth = width;
                profHeight = height;
                profStartX = startX;
                // Set after the copies and dimensions, for the same ordering reason as livValid in
                // callBk_LiveImage.
                profValid = 1;
            }
            return 0;
        }

        /// <summary>
        /// Latest state of four digital inputs. statusHandle writes them, and the timer uses them
        /// to color rectangle7 to rectangle10.
        /// </summary>
        public static bool in0 = false, in1 = false, in2 = false, in3 = false;
        /// <summary>
        /// Status callback handed to DRAVANIA.init. It decodes IO data messages into in0 to in3 and
        /// counts PONG heartbeats. Every message that is not a PONG, including IO messages, is
        /// printed to the console. The method always returns 0.
        /// </summary>
        public static int statusHandle(int SensorId, int msgType, int msgdata1, int msgdata2, string msg)
        {
            // Bits 8 to 11 of msgdata2 (masks 0x0100, 0x0200, 0x0400, 0x0800) map to in0 to in3.
            // For example, msgdata2 = 0x0500 sets in0 and in2 and clears in1 and in3.
            if (msgType == DRAVANIA.Constants.MSGTYPE_DATA && msgdata1 == DRAVANIA.Constants.DATATYPE_IO)
            {
                if ((msgdata2 & 0x0100) > 0)
                {
                    in0 = true;
                }
                else
                {
                    in0 = false;
                }
                if ((msgdata2 & 0x0200) > 0)
                {
                    in1 = true;
                }
                else
                {
                    in1 = false;
                }
                if ((msgdata2 & 0x0400) > 0)
                {
                    in2 = true;
                }
                else
                {
                    in2 = false;
                }
                if ((msgdata2 & 0x0800) > 0)
                {
                    in3 = true;
                }
                else
                {
                    in3 = false;
                }
            }
            // A PONG marks the sensor alive and advances alivecnt. The timer treats a changing
            // count as a live link.
            if (msgType == DRAVANIA.Constants.MSGTYPE_DATA && msgdata1 == (int)DRAVANIA.Status.STATUS_PONG)  // PONG - RESPONSE TO PING MESSAGE 0(Status)-4(PONG)-1(pong_error)
            {
                alive = true;
                alivecnt++;
            }
            else
            {
                Console.WriteLine(msg);
            }
            return 0;
        }

        // CAMERA CONNECTION STATUS VARIABLES  
        public static bool param_loaded = false;

        // APPLICATION VARIABLES
        public static int inpWidth = 0, inpHeight = 0, inpStartX = 0, inpStartY = 0;      // Setup-ROI
        /// <summary>
        /// Exposure setup: enDoubleExpo 1 enables the second exposure, whose value is expLarge.
        /// These values are filled from the sensor or from textBox5, textBox7 and checkBox2.
        /// </summary>
        public static int expSmall = 0, expLarge = 0, enDoubleExpo = 0;                   // Setup-Exposure
        /// <summary>
        /// Actual sensor size, read in setROI_Clicked to clamp the ROI entry.
        /// </summary>
        private int actsenswidth = 0, actsensheight = 0;
        /// <summary>
        /// ExePath is the application base directory. parts and lastWord are pieces of it, used
        /// only to choose the resource layout.
        /// </summary>
        public static string ExePath;
        public static string[] parts; public static string lastWord;
        /// <summary>
        /// When exeApiFlag is true, resources are found relative to ExePath. When false, they are
        /// found relative to projectDir.
        /// </summary>
        public static bool exeApiFlag, laseron = false;
        public static int x=0, y=0;
        public static bool testop = false;

        /// <summary>
        /// Sets the initial control states, picks the resource layout, loads the background images,
        /// starts both display threads and then starts the UI timer. The threads run from
        /// construction onward and just poll until a callback sets a flag.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();

            // button8 starts enabled. button9 stays disabled until initialize_API_Click succeeds.
            button8.IsEnabled = true;
            button9.IsEnabled = false; // DISABLE-USED FOR TESTING

            // These buttons stay hidden until connecting or capturing reveals them.
            button16.Visibility = Visibility.Hidden;
            button17.Visibility = Visibility.Hidden;
            button19.Visibility = Visibility.Hidden;

            // No image view is shown until a capture starts or a show button is pressed.
            liveDispImg.Visibility = Visibility.Hidden;
            profDispImg.Visibility = Visibility.Hidden;
            intenDispImg.Visibility = Visibility.Hidden;
            lltDispImg.Visibility = Visibility.Hidden;

            image1.Visibility = Visibility.Visible;

            // Gainsboro marks the inactive state of each indicator. The timer and the init handler
            // switch them to LimeGreen or Red.
            rectangle1.Fill = Brushes.Gainsboro;
            rectangle2.Fill = Brushes.Gainsboro;
            rectangle11.Fill = Brushes.Gainsboro;

            rectangle7.Fill = Brushes.Gainsboro;
            rectangle8.Fill = Brushes.Gainsboro;
            rectangle9.Fill = Brushes.Gainsboro;
            rectangle10.Fill = Brushes.Gainsboro;


            // Default ROI entry of 1280 × 1024 at 0,0. setup_Click and setROI_Clicked fall back to
            // the same limits when no sensor size is available.
            textBox1.Text = 1280.ToString();
            textBox2.Text = 1024.ToString();
            textBox3.Text = 0.ToString();
            textBox4.Text = 0.ToString();
            ExePath = System.AppDomain.CurrentDomain.BaseDirectory;
            // The base directory ends with a backslash, so the last split element is empty and
            // parts[Length - 2] is the folder holding the executable. For example, a directory
            // ending in \bin\ gives "bin".
            parts = ExePath.Split('\\');
            lastWord = parts[parts.Length - 2];
            // When running from a bin or binx64 folder, resources are located through ExePath.
            // Otherwise they are located through projectDir.
            if ((lastWord == "bin") || (lastWord == "binx64"))
            {
                exeApiFlag = true;
            }
            else
            {
                exeApiFlag = false;
            }

            hide_images();
            // The canvas takes the tab control's background so it blends in, and the window then
            // gets the demo image as its own background.
            canvas1.Background = tabControl1.Background;
            System.Windows.Media.ImageBrush brush = new ImageBrush();
            if (exeApiFlag == false)
            {
                // Both branches load the same two images. Only the base path differs with
                // exeApiFlag.
                brush.ImageSource = new BitmapImage(new Uri(projectDir + @"\..\..\resources\sr_api_csharp_demo\Images\gui_API_Demo.png", UriKind.Absolute));
                this.Background = brush;
                image1.Source = new BitmapImage(new Uri(projectDir + @"\..\..\resources\sr_api_csharp_demo\Images\GUI_Custcare.png", UriKind.Absolute));
            }
            else
            {
                string imgpaths2 = ExePath + @"..\resources\sr_api_csharp_demo\Images\gui_API_Demo.png";
                string imgpaths3 = ExePath + @"..\resources\sr_api_csharp_demo\Images\GUI_Custcare.png";
                brush.ImageSource = new BitmapImage(new Uri(imgpaths2, UriKind.Absolute));
                this.Background = brush;
                image1.Source = new BitmapImage(new Uri(imgpaths3, UriKind.Absolute));
            }
            // Each display thread loops forever without returning. The close handlers end them by
            // exiting the process.
            Thread displayimgth = new Thread(display_imageThread);
            displayimgth.Start();
            // The empty loop that follows spins until the new thread reports alive, and then the
            // next thread is started.
            Console.WriteLine("main thread: Starting liveThread...");
            while (!(displayimgth.IsAlive));

            Thread displayprofth = new Thread(display_profileThread);
            displayprofth.Start();
            Console.WriteLine("main thread: Starting ProfileThread...");
            while (!(displayprofth.IsAlive));

            // DispatcherTimer ticks run on the UI thread, so the indicators are refreshed every
            // 250 ms without a separate thread.
            DispatcherTimer dispatcherTimer = new DispatcherTimer();
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 250);
            dispatcherTimer.Start();
        }

        /// <summary>
        /// Drives the heartbeat indicator and the connection and input indicators from state set by
        /// the callbacks. Runs every 250 ms.
        /// </summary>
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            // The heartbeat is evaluated only while the sensor is connected and at least one PONG
            // has set alive.
            if (DRAVANIA.getConnectionState(SensorId) == (int)DRAVANIA.ConnState.CONN_CONNECTED && alive == true)
            {
                // Toggling on every tick makes rectangle11 blink, green one tick and gray the
                // next, while PONGs keep arriving.
                aliveevent = !aliveevent;
                // alivetout counts ticks with no new PONG, and any change in alivecnt resets it to
                // 0.
                if (alivecnt1 == alivecnt)
                {
                    alivetout++;
                }
                else
                {
                    alivetout = 0;
                }
                alivecnt1 = alivecnt;
                // After 10 or more unchanged ticks (at least 2.5 s), the toggled value is forced
                // false on every tick, so rectangle11 stays gray until a new PONG resets
                // alivetout.
                if (alivetout > 9)
                    aliveevent = false;
            }
            else
            {
                aliveevent = false;
            }

            // The timer runs on the UI thread, so these Invoke calls run at once on the same
            // thread.
            if (aliveevent == true)
            {
                rectangle11.Dispatcher.Invoke(new Action(() => { rectangle11.Fill = Brushes.LimeGreen; }));
            }
            else
            {
                rectangle11.Dispatcher.Invoke(new Action(() => { rectangle11.Fill = Brushes.Gainsboro; }));

            }
            // rectangle2 shows the connection as green or red. The input rectangles are repainted
            // only while connected, so they keep their last colors after a disconnect.
            if (DRAVANIA.getConnectionState(SensorId) == (int)DRAVANIA.ConnState.CONN_CONNECTED)
            {
                rectangle2.Dispatcher.Invoke(new Action(() => { rectangle2.Fill = Brushes.LimeGreen; }));
                if (in0 == true)
                {
                    rectangle7.Dispatcher.Invoke(new Action(() => { rectangle7.Fill = Brushes.LimeGreen; }));
                }
                else
                {
                    rectangle7.Dispatcher.Invoke(new Action(() => { rectangle7.Fill = Brushes.Gainsboro; }));
                }
                if (in1 == true)
                {
                    rectangle8.Dispatcher.Invoke(new Action(() => { rectangle8.Fill = Brushes.LimeGreen; }));
                }
                else
                {
                    rectangle8.Dispatcher.Invoke(new Action(() => { rectangle8.Fill = Brushes.Gainsboro; }));
                }
                if (in2 == true)
                {
                    rectangle9.Dispatcher.Invoke(new Action(() => { rectangle9.Fill = Brushes.LimeGreen; }));
                }
                else
                {
                    rectangle9.Dispatcher.Invoke(new Action(() => { rectangle9.Fill = Brushes.Gainsboro; }));
                }
                if (in3 == true)
                {
                    rectangle10.Dispatcher.Invoke(new Action(() => { rectangle10.Fill = Brushes.LimeGreen; }));
                }
                else
                {
                    rectangle10.Dispatcher.Invoke(new Action(() => { rectangle10.Fill = Brushes.Gainsboro; }));
                }
            }
            else
            {
                rectangle2.Dispatcher.Invoke(new Action(() => { rectangle2.Fill = Brushes.Red; }));
            }
        }

        /// <summary>
        /// Initializes the library with the status callback and registers both data callbacks.
        /// button9 is enabled only when init returns 0.
        /// </summary>
        private void initialize_API_Click(object sender, RoutedEventArgs e)
        {
            String id = "";
            // The version text is read and not used. rc is overwritten by init, and only init's
            // result decides the outcome.
            int rc = DRAVANIA.getAPIVersion(ref id);
            rc = DRAVANIA.init(statuscb);
            // rectangle1 turns green to show the API is initialized. rectangle2 is reset to the
            // neutral gray until the timer reports the connection.
            if (rc == 0)
            {
                rectangle1.Fill = Brushes.LimeGreen;
                rectangle2.Fill = Brushes.Gainsboro;
            }
            else
            {
                return;
            }
            // The live-image callback is registered as event-based for profile data, and the
            // default callback is registered for all data. button9 is enabled whatever these two
            // calls return.
            rc = DRAVANIA.registerUserCB(
                (int)DRAVANIA.CB_TYPE.CBTYPE_EVENTBASED, (int)DRAVANIA.CbData.CBDATA_PROFILE, CB_liveimg);
            rc = DRAVANIA.registerUserCB(
                (int)DRAVANIA.CB_TYPE.CBTYPE_DEFAULT, (int)DRAVANIA.CbData.CBDATA_ALL, CB_default);
            button9.IsEnabled = true;
        }

        private void window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Restarts the sensor in 3D fixed mode, showing the profile view. It stops the sensor,
        /// loads the 3D parameter file, applies the ROI and exposure, clears the old profile images
        /// and starts the sensor. It does nothing unless the sensor is connected.
        /// </summary>
        private void captureProfile_Click(object sender, RoutedEventArgs e)
        {
            int rc;
            if (DRAVANIA.getConnectionState(SensorId) != (int)DRAVANIA.ConnState.CONN_CONNECTED) return;

            // The sensor is stopped before the new parameter file is loaded, and the call above
            // this block loads it.
            rc = DRAVANIA.stopSensor(SensorId);

            button19.Visibility = Visibility.Hidden;
            button2.Visibility = Visibility.Visible;
            // load params from file
            config_Param_Func((int)DRAVANIA.CONFIG_PARFILES.PAR_SR7000_3DFIXEDMODE);
            // param_loaded is set by config_Param_Func only after the file was read and sent, so
            // ROI and exposure are applied only on top of loaded parameters.
            if (param_loaded == true)
            {
                button18.IsEnabled = true;
                button1.IsEnabled = true;
                // Without a user ROI, the imager is set to the full sensor size at 0,0 with gain
                // off. Otherwise the stored ROI and gain are sent.
                if (roiSet == false)
                {
                    rc = DRAVANIA.getSensorSize(SensorId, ref inpWidth, ref inpHeight);
                    rc = DRAVANIA.setImager(SensorId, 0, 0, inpWidth, inpHeight, 0, 0);
                }
                else
                {
                    rc = DRAVANIA.setImager(SensorId, inpStartX, inpStartY, inpWidth, inpHeight, gainEnable, gain);
                }
                // Without a user exposure, the sensor's current exposure is read back into the
                // setup controls, and textBox7 is enabled only when double exposure is on.
                // Otherwise the stored values are sent.
                if (expSet == false)
                {
                    rc = DRAVANIA.getExposure(SensorId, ref enDoubleExpo, ref expSmall, ref expLarge);
                    if (rc == 0)
                    {
                        if (enDoubleExpo == 1)
                            checkBox2.IsChecked = true;
                        else
                            checkBox2.IsChecked = false;
                        textBox5.Text = expSmall.ToString();
                        textBox7.Text = expLarge.ToString();
                        if (checkBox2.IsChecked == false)
                        {
                            textBox7.IsEnabled = false;
                        }
                        else
                        {
                            textBox7.IsEnabled = true;
                        }
                    }
                }
                else
                {
                    rc = DRAVANIA.setExposure(SensorId, enDoubleExpo, expSmall, expLarge);
                }
            }
            // Clearing the three profile images first means no frame from an earlier run is shown
            // before the first new one arrives.
            profDispImg.Source = null;
            intenDispImg.Source = null;
            lltDispImg.Source = null;
            // The sensor starts only after the parameters, ROI and exposure are in place.
            rc = DRAVANIA.startSensor(SensorId);
            // button17 replaces button11, and button17 is the one stop_Sensor_Click hides again.
            button11.Visibility = Visibility.Hidden;
            button17.Visibility = Visibility.Visible;

            liveDispImg.Visibility = Visibility.Hidden;
            // Only the profile view is shown. Disabling button10 marks profile as the active view,
            // since each show handler disables its own button.
            profDispImg.Visibility = Visibility.Visible;
            intenDispImg.Visibility = Visibility.Hidden;
            lltDispImg.Visibility = Visibility.Hidden;
            border1.Visibility = Visibility.Visible;
            button13.IsEnabled = true;
            button10.IsEnabled = false;
            button14.IsEnabled = true;
            button15.IsEnabled = true;
        }

        /// <summary>
        /// Connects under the fixed name "Sensor0" at the library's default address and port. The
        /// returned value becomes SensorId, which every other call uses.
        /// </summary>
        private void connect_Sensor_Click(object sender, RoutedEventArgs e)
        {
            string name;
            button16.Visibility = Visibility.Visible;
            button9.Visibility = Visibility.Visible;

            name = "Sensor0";           
            // SensorId1 keeps a copy of the returned value. A failed connect is not checked here;
            // the other handlers each test getConnectionState before acting.
            SensorId1 = DRAVANIA.connectSensor(name, DRAVANIA.Constants.DEFAULT_IP_ADR, DRAVANIA.Constants.DEFAULT_PORT_NUM);
            SensorId = SensorId1;
        }

        /// <summary>
        /// Stops the sensor and restores the start buttons (button11 and button2) in place of the
        /// stop buttons. It does nothing unless the sensor is connected.
        /// </summary>
        private void stop_Sensor_Click(object sender, RoutedEventArgs e)
        {
            int rc;
            if (DRAVANIA.getConnectionState(SensorId) != (int)DRAVANIA.ConnState.CONN_CONNECTED) return;

            rc = DRAVANIA.stopSensor(SensorId);
            button17.Visibility = Visibility.Hidden;
            button11.Visibility = Visibility.Visible;
            button19.Visibility = Visibility.Hidden;
            button2.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Looks up the sensor's name and disconnects by that name. Environment.Exit then ends the
        /// process, including both display threads whose loops never return.
        /// </summary>
        private void close_Application_Click(object sender, RoutedEventArgs e)
        {
            String name = "";
            DRAVANIA.getName(SensorId, ref name);
            DRAVANIA.disconnectSensor(name);
            Environment.Exit(0);
        }

        /// <summary>
        /// Same shutdown as close_Application_Click, run when the window is closing.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            String name = "";
            DRAVANIA.getName(SensorId, ref name);
            DRAVANIA.disconnectSensor(name);
            Environment.Exit(0);
        }

        /// <summary>
        /// Exercises a range of library getters and setters on the connected sensor and prints each
        /// result to the console. Any nonzero return code sets retv to 1.
        /// </summary>
        private void verify_API_Func()
        {
            int retv = 0;
            if (DRAVANIA.getConnectionState(SensorId) == (int)DRAVANIA.ConnState.CONN_CONNECTED)
            {
                string str = "";
                int rc = DRAVANIA.getMACAdr(SensorId, ref str);
                Console.WriteLine(str + " MAC ID");
                if (rc != 0) retv = 1;

                string sn = "";
                rc = DRAVANIA.getSerial(SensorId, ref sn);
                Console.WriteLine(sn + " Serial No.");
                if (rc != 0) retv = 1;

                string sversion = "";
                rc = DRAVANIA.getSwVersion(SensorId, ref sversion);
                Console.WriteLine(sversion + " Sw version");
                if (rc != 0) retv = 1;

                rc = DRAVANIA.getHwVersion(SensorId, ref sversion);
                Console.WriteLine(sversion + " Hw version");
                if (rc != 0) retv = 1;

                rc = DRAVANIA.getSensorType(SensorId, ref sversion);
                Console.WriteLine(sversion + " Part Number");
                if (rc != 0) retv = 1;

                int sensWidth = 0, sensHeight = 0;
                rc = DRAVANIA.getSensorSize(SensorId, ref sensWidth, ref sensHeight);
                Console.WriteLine("Width =" + sensWidth + " Height =" + sensHeight);
                if (rc != 0) retv = 1;

                int centerPosX = 0, centerPosY = 0;
                rc = DRAVANIA.getSensorCenterPosition(SensorId, ref centerPosX, ref centerPosY);
                Console.WriteLine("Centre X =" + centerPosX + " Centre Y =" + centerPosY);
                if (rc != 0) retv = 1;

                // Applies continuous laser mode, software control and enable, with 100 as the last
                // argument.
                rc = DRAVANIA.setLaser(SensorId, DRAVANIA.Constants.LASER_CONTINOUS, DRAVANIA.Constants.LASER_SW_ONLY, DRAVANIA.Constants.LASER_ENABLE, 100);
                Console.WriteLine("Laser Set Return" + rc);
                if (rc != 0)
                    retv = 1;

                // Sets output 1 high, then reads input 1 into centerPosX, reusing that variable
                // for the input value.
                rc = DRAVANIA.setOutput(SensorId, 1, DRAVANIA.Constants.IO_HIGH);
                Console.WriteLine("Set Output 1 value:" + 1);
                if (rc != 0) retv = 1;
                rc = DRAVANIA.getInput(SensorId, 1, ref centerPosX);
                Console.WriteLine("Input 1 value:" + centerPosX);
                if (rc != 0) retv = 1;

                int start_x = 0, start_y = 0, width = 0, height = 0, imgGainEnable = 0, imgGain = 0;
                rc = DRAVANIA.getImager(SensorId, ref start_x, ref start_y, ref width, ref height, ref imgGainEnable, ref imgGain);
                Console.WriteLine("GetImager -  " + start_x + ":" + start_y + ":" + width + ":" + height + ":" + imgGainEnable + ":" + imgGain);
                if (rc != 0) retv = 1;

                int doubleExpo = 0, expoSmall = 0, expoLarge = 0;
                rc = DRAVANIA.getExposure(SensorId, ref doubleExpo, ref expoSmall, ref expoLarge);
                Console.WriteLine("GetExposure -  " + doubleExpo + ":" + expoSmall + ":" + expoLarge);
                if (rc != 0) retv = 1;

                int trigMode = 0, trigSource = 0, trigEdge = 0, trigOutputSelect = 0, trigFrq = 0, trigCnt = 0, trigOffset = 0;
                rc = DRAVANIA.getTrigger(SensorId, ref trigMode, ref trigSource, ref trigEdge, ref trigOutputSelect, ref trigFrq, ref trigCnt, ref trigOffset);
                Console.WriteLine("GetTrigger -  " + trigMode + ":" + trigSource + ":" + trigEdge + ":" + trigOutputSelect + ":" + trigFrq + ":" + trigCnt + ":" + trigOffset);
                if (rc != 0) retv = 1;

                rc = DRAVANIA.getErrorString(-1002, ref sversion);  // ERROR_PROFILETRANSFER => -1002
                Console.WriteLine(sversion);
                if (rc != 0) retv = 1;

                rc = DRAVANIA.getSensorName(SensorId, ref sversion);
                Console.WriteLine("Factory Name - {0}", sversion);
                if (rc != 0) retv = 1;

                rc = DRAVANIA.getName(SensorId, ref sversion);
                Console.WriteLine("Sensor Name - {0} ", sversion);
                if (rc != 0) retv = 1;

                rc = DRAVANIA.getIp(SensorId, ref sversion);
                Console.WriteLine("IP - {0}", sversion);
                if (rc != 0) retv = 1;

                // These calls return their value directly rather than a status code, so rc holds
                // data here and is not checked.
                rc = DRAVANIA.getPortNum(SensorId);
                Console.WriteLine("Port Num " + rc);

                rc = DRAVANIA.getConnectionState(SensorId);
                Console.WriteLine("GetConnectionState " + rc);

                rc = DRAVANIA.getLaserLightStatus(SensorId);
                Console.WriteLine("GetLaserLightStatus " + rc);

                rc = DRAVANIA.getLaserEnableStatus(SensorId);
                Console.WriteLine("GetLaserEnableStatus " + rc);

                rc = DRAVANIA.getFps(SensorId);
                Console.WriteLine("Fps " + rc);

                rc = DRAVANIA.getTps(SensorId);
                Console.WriteLine("Tps " + rc);

                float temp = DRAVANIA.getTemp(SensorId);
                Console.WriteLine("Temp " + temp);

                string lutpt;
                // The LUT path follows the same two resource layouts as the images and parameter
                // files.
                if (exeApiFlag == false)
                {
                    lutpt = projectDir + @"\..\..\resources\sr_api_csharp_demo\Calibration\SRN_00-00-810.lut";
                }
                else 
                {
                    lutpt = (ExePath + @"..\resources\sr_api_csharp_demo\Calibration\SRN_00-00-810.lut");
                }
                rc = DRAVANIA.loadLutFromFile(SensorId, lutpt);

                if (rc != 0)
                    retv = 1;

                // One world point is reserved per column, livImgMaxWidth (752) in all, for
                // createWorldData to fill.
                var rgpucoords = new DRAVANIA.SR_3DPOINT[livImgMaxWidth];
                int scanNo = 0;
                int wdhperrow = livImgMaxWidth;
                // Unmanaged buffer of 752 × 2 = 1504 bytes, filled with one constant height value
                // per column. It is freed right after the call returns, so it is valid only during
                // that call.
                IntPtr pZ = Marshal.AllocHGlobal(wdhperrow * sizeof(short));
                short[] BufZ = Enumerable.ToArray(Enumerable.Repeat((short)(0xF0), wdhperrow));
                Marshal.Copy(BufZ, 0, pZ, wdhperrow);
                rc = DRAVANIA.createWorldData(SensorId, scanNo, wdhperrow, pZ, ref rgpucoords);
                Marshal.FreeHGlobal(pZ);
                if (rc != 0)
                    retv = 1;
                // The intensity row is filled with one constant, and the column and row outputs
                // have one slot per world point.
                short[] intensity = Enumerable.ToArray(Enumerable.Repeat((short)(0x10), wdhperrow));
                var rgpucols = new short[wdhperrow];
                var rgpurows = new short[wdhperrow];
                float x0 = -28.248173f, z0 = 28.12141f, wd = 30.0f, pitchXY = 0.01f;
                rc = DRAVANIA.remapWorldToMatrix(ref rgpucoords, ref intensity, wdhperrow, x0, z0, ref rgpucols, ref rgpurows, wd, pitchXY);
                if (rc != 0)
                    retv = 1;
            }
        }

        //*******************************************************************************
        //
        // Configure parameter function 
        //          par=0 live image configuration; 
        //          par=1 3D fixed mode configuration 
        //
        //*******************************************************************************
        public void config_Param_Func(int par)
        {
            // rc starts at -100, so a par matching neither parameter constant leaves it nonzero.
            // The method then returns before sending, and param_loaded is not set.
            int rc = -100;
            if (DRAVANIA.getConnectionState(SensorId) == (int)DRAVANIA.ConnState.CONN_CONNECTED)
            {
                if (par == (int)DRAVANIA.CONFIG_PARFILES.PAR_SR7000_LIVEIMAGE)
                {
                    if (exeApiFlag == false)
                    {
                        rc = DRAVANIA.readCamParsFromFile(projectDir + @"\..\..\resources\sr_api_csharp_demo\Parameter\SR700_LiveImage.par");
                    }
                    else 
                    {
                        rc = DRAVANIA.readCamParsFromFile(ExePath + @"..\resources\sr_api_csharp_demo\Parameter\SR700_LiveImage.par");
                    }
                }
                else if (par == (int)DRAVANIA.CONFIG_PARFILES.PAR_SR7000_3DFIXEDMODE)
                {
                    if (exeApiFlag == false)
                    {
                        rc = DRAVANIA.readCamParsFromFile(projectDir + @"\..\..\resources\sr_api_csharp_demo\Parameter\SR700_3DFixedMode.par");
                    }
                    else 
                    {
                        rc = DRAVANIA.readCamParsFromFile(ExePath + @"..\resources\sr_api_csharp_demo\Parameter\SR700_3DFixedMode.par");
                    }
                }
                // If the file cannot be read, nothing is sent to the sensor and param_loaded keeps
                // its earlier value.
                if (rc != 0)
                    return;
                // The ROI is applied after the file is read, so a user ROI set on the setup page
                // overrides the file's imager settings.
                if (roiSet == false)
                {
                    rc = DRAVANIA.getSensorSize(SensorId, ref inpWidth, ref inpHeight);
                    rc = DRAVANIA.setImager(SensorId, 0, 0, inpWidth, inpHeight, 0, 0);
                }
                else
                {
                    rc = DRAVANIA.setImager(SensorId, inpStartX, inpStartY, inpWidth, inpHeight, gainEnable, gain);
                }
                // param_loaded turns true only after sendParsToCam returns 0.
                rc = DRAVANIA.sendParsToCam(SensorId);
                if (rc != 0)
                return;
                param_loaded = true;
            }
        }

        /// <summary>
        /// Endless loop that turns each pending live frame into a Gray8 bitmap at the display size
        /// and hands it to liveDispImg. Setting livValid back to 0 lets the callback store the next
        /// frame.
        /// </summary>
        public void display_imageThread()
        {
            // At 96 dpi, one bitmap pixel equals one WPF device-independent unit.
            double imgdpi = 96;

            while (true)
            {
                if (livValid == 1)
                {
                    lock (Imagedata)
                    {
                        // Takes every divY-th row and divX-th column. For example, with livWidth
                        // 1280, divX 4 and divY 8, row 1 col 2 reads source index 1·1280·8 + 2·4 =
                        // 10248 and writes target index 1·320 + 2 = 322.
                        for (int row = 0; row < livHeight / divY; row++)
                        {
                            for (int col = 0; col < livWidth / divX; col++)
                            {
                                // In C#'s default unchecked context, the byte cast keeps the low 8
                                // bits of each sample. For example, 300 becomes 44.
                                Imagedatacp[(row * (livWidth / divX) + col)] = (byte)Imagedata[(row * livWidth * divY + col * divX)];
                            }
                        }
                        // Invoke blocks this thread until the UI thread has resized border1 to the
                        // decimated frame, capped at 376 × 240.
                        border1.Dispatcher.Invoke(new Action(() =>
                        {
                            border1.Height = livHeight / divY;
                            border1.Width = livWidth / divX;
                            if (border1.Height > MaxDispY)
                                border1.Height = MaxDispY;
                            if (border1.Width > MaxDispX)
                                border1.Width = MaxDispX;
                        }));
                        // The stride is the decimated width in bytes, because Gray8 uses one byte
                        // per pixel.
                        var src = BitmapSource.Create(
                            livWidth / divX, livHeight / divY, imgdpi, imgdpi,
                            System.Windows.Media.PixelFormats.Gray8, null, Imagedatacp, livWidth / divX);
                        // Freezing lets a bitmap created on this worker thread be used by the UI
                        // thread.
                        src.Freeze();

                        liveDispImg.Dispatcher.Invoke(new Action(() => { liveDispImg.Source = src; }));
                        // The profile-type views are cleared so only the live view holds an image.
                        profDispImg.Dispatcher.Invoke(new Action(() => { profDispImg.Source = null; }));
                        intenDispImg.Dispatcher.Invoke(new Action(() => { intenDispImg.Source = null; }));
                        lltDispImg.Dispatcher.Invoke(new Action(() => { lltDispImg.Source = null; }));
                    }
                    // Reset outside the lock. From here on, callBk_LiveImage accepts the next
                    // frame.
                    livValid = 0;
                }
            }
        }

        /// <summary>
        /// Endless loop with the same connection and input coloring as the second half of
        /// dispatcherTimer_Tick, repeated with no pause between passes.
        /// </summary>
        public void display_sensorStatusThread()
        {
            while (true)
            {
                if (DRAVANIA.getConnectionState(SensorId) == (int)DRAVANIA.ConnState.CONN_CONNECTED)
                {
                    rectangle2.Dispatcher.Invoke(new Action(() => { rectangle2.Fill = Brushes.LimeGreen; }));
                    if (in0 == true)
                    {
                        rectangle7.Dispatcher.Invoke(new Action(() => { rectangle7.Fill = Brushes.LimeGreen; }));
                    }
                    else
                    {
                        rectangle7.Dispatcher.Invoke(new Action(() => { rectangle7.Fill = Brushes.Gainsboro; }));
                    }
                    if (in1 == true)
                    {
                        rectangle8.Dispatcher.Invoke(new Action(() => { rectangle8.Fill = Brushes.LimeGreen; }));
                    }
                    else
                    {
                        rectangle8.Dispatcher.Invoke(new Action(() => { rectangle8.Fill = Brushes.Gainsboro; }));
                    }
                    if (in2 == true)
                    {
                        rectangle9.Dispatcher.Invoke(new Action(() => { rectangle9.Fill = Brushes.LimeGreen; }));
                    }
                    else
                    {
                        rectangle9.Dispatcher.Invoke(new Action(() => { rectangle9.Fill = Brushes.Gainsboro; }));
                    }
                    if (in3 == true)
                    {
                        rectangle10.Dispatcher.Invoke(new Action(() => { rectangle10.Fill = Brushes.LimeGreen; }));
                    }
                    else
                    {
                        rectangle10.Dispatcher.Invoke(new Action(() => { rectangle10.Fill = Brushes.Gainsboro; }));
                    }
                }
                else
                {
                    rectangle2.Dispatcher.Invoke(new Action(() => { rectangle2.Fill = Brushes.Red; }));
                }
            }
        }

        /// <summary>
        /// Endless loop that turns each pending profile frame into three Gray16 bitmaps for the
        /// profile, intensity and llt views. Columns are decimated by divX and rows are kept. Each
        /// channel is stretched so its largest value becomes close to 32767.
        /// </summary>
        public void display_profileThread()
        {
            double imgdpi = 96;
            while (true)
            {
                if (profValid == 1)
                {
                    lock (profData)
                    {
                        lock (intensData)
                        {
                            lock (lltData)
                            {
                                var max = 0;
                                var max2 = 0;
                                var max3 = 0;
                                var scale = 1;
                                var scale2 = 1;
                                var scale3 = 1;
                                // First pass: copy the decimated columns and track each channel's
                                // maximum. The maxima start at 0, so negative values never become
                                // the maximum.
                                for (int row = 0; row < profHeight; row++)
                                {
                                    for (int col = 0; col < profWidth / divX; col++)
                                    {
                                        profDatacp[(row * (profWidth / divX) + col)] = profData[(row * (profWidth) + col * divX)];

                                        intensDatacp[(row * (profWidth / divX) + col)] = intensData[(row * (profWidth) + col * divX)];
                                        lltDatacp[(row * (profWidth / divX) + col)] = lltData[(row * (profWidth) + col * divX)];
                                        if (profDatacp[(row * (profWidth / divX) + col)] > max)
                                            max = profDatacp[(row * (profWidth / divX) + col)];

                                        if (intensDatacp[(row * (profWidth / divX) + col)] > max2)
                                            max2 = intensDatacp[(row * (profWidth / divX) + col)];

                                        if (lltDatacp[(row * (profWidth / divX) + col)] > max3)
                                            max3 = lltDatacp[(row * (profWidth / divX) + col)];
                                    }
                                }
                                // An all-zero or all-negative channel gets max 1, which avoids
                                // division by zero in the scale below.
                                max = max == 0 ? 1 : max;
                                max2 = max2 == 0 ? 1 : max2;
                                max3 = max3 == 0 ? 1 : max3;
                                // Integer scale factor. For example, max 1000 gives 32767 / 1000 =
                                // 32, so 1000 maps to 32000. Max 1 gives 32767, and any max above
                                // 16383 gives 1, leaving the data unscaled.
                                scale = 32767 / max;
                                scale2 = 32767 / max2;
                                scale3 = 32767 / max3;
                                for (int row = 0; row < profHeight; row++)
                                {
                                    for (int col = 0; col < profWidth / divX; col++)
                                    {
                                        // Second pass: multiply every decimated value by its
                                        // channel's factor, so the largest value lands at max ×
                                        // scale, at most 32767.
                                        profDatacp[(row * (profWidth / divX) + col)] = (short)(profDatacp[(row * (profWidth / divX) + col)] * scale);
                                        intensDatacp[(row * (profWidth / divX) + col)] = (short)(intensDatacp[(row * (profWidth / divX) + col)] * scale2);
                                        lltDatacp[(row * (profWidth / divX) + col)] = (short)(lltData[(row * (profWidth) + col * divX)] * scale3);
                                    }
                                }
                                // Only the width is decimated here, so border1 uses the full
                                // profHeight, capped at MaxDispY.
                                border1.Dispatcher.Invoke(new Action(() =>
                                {
                                    border1.Height = profHeight;
                                    border1.Width = profWidth / divX;
                                    if (border1.Height > MaxDispY)
                                        border1.Height = MaxDispY;
                                    if (border1.Width > MaxDispX)
                                        border1.Width = MaxDispX;

                                }));
                                // Gray16 uses two bytes per pixel, so the stride is 2 × profWidth
                                // / divX bytes. For example, profWidth 1280 and divX 4 give 640
                                // bytes per row. 32767 sits at the middle of the 0 to 65535 gray
                                // range.
                                var src1 = BitmapSource.Create(
                                        profWidth / divX, profHeight, imgdpi, imgdpi,
                                        System.Windows.Media.PixelFormats.Gray16, null, profDatacp, 2 * profWidth / divX);
                                var src2 = BitmapSource.Create(
                                        profWidth / divX, profHeight, imgdpi, imgdpi,
                                        System.Windows.Media.PixelFormats.Gray16, null, intensDatacp, 2 * profWidth / divX);
                                var src3 = BitmapSource.Create(
                                        profWidth / divX, profHeight, imgdpi, imgdpi,
                                        System.Windows.Media.PixelFormats.Gray16, null, lltDatacp, 2 * profWidth / divX);
                                // Frozen so the UI thread can use bitmaps created on this thread.
                                src1.Freeze();
                                src2.Freeze();
                                src3.Freeze();

                                // All three views get new images, and the live view is cleared so
                                // it does not show a stale frame.
                                profDispImg.Dispatcher.Invoke(new Action(() => { profDispImg.Source = src1; }));
                                intenDispImg.Dispatcher.Invoke(new Action(() => { intenDispImg.Source = src2; }));
                                lltDispImg.Dispatcher.Invoke(new Action(() => { lltDispImg.Source = src3; }));
                                liveDispImg.Dispatcher.Invoke(new Action(() => { liveDispImg.Source = null; }));
                            }
                        }
                    }
                    // Released after all three bitmaps are handed over, so the callback can store
                    // the next profile frame.
                    profValid = 0;

                }
            }
        }

        /// <summary>
        /// Shows the start page and hides every capture view.
        /// </summary>
        private void Init_Focus(object sender, RoutedEventArgs e)
        {
            canvas1.Visibility = Visibility.Visible;
            grid5.Visibility = Visibility.Hidden;
            grid6.Visibility = Visibility.Hidden;
            grid4.Visibility = Visibility.Visible;
            image1.Visibility = Visibility.Visible;
            hide_images();
        }

        /// <summary>
        /// Fills the six info text boxes from the sensor, or with "N.A" when it is not connected.
        /// Each box shows "Error!" when its own query returns nonzero, while the other boxes are
        /// still filled.
        /// </summary>
        private void sensorInfo_Focus(object sender, RoutedEventArgs e)
        {
            canvas1.Visibility = Visibility.Hidden;
            grid6.Visibility = Visibility.Hidden;
            image1.Visibility = Visibility.Visible;
            hide_images();
            int rc = 100;
            string info_string = "";
            int status = DRAVANIA.getConnectionState(SensorId);
            if (status != (int)DRAVANIA.ConnState.CONN_CONNECTED)
            {
                textBox6.Text = "N.A";
                textBox8.Text = "N.A";
                textBox9.Text = "N.A";
                textBox10.Text = "N.A";
                textBox11.Text = "N.A";
                textBox12.Text = "N.A";
            }
            else
            {
                rc = DRAVANIA.getIp(SensorId, ref info_string);
                Console.WriteLine("IP - {0}", info_string);
                if (rc != 0)
                    textBox10.Text = "Error!";
                else
                    textBox10.Text = info_string;

                string sn = "";
                rc = DRAVANIA.getMACAdr(SensorId, ref sn);
                Console.WriteLine(sn + " MAC ID");
                if (rc != 0)
                    textBox9.Text = "Error!";
                else
                    textBox9.Text = sn;

                string serialNo = "";
                rc = DRAVANIA.getSerial(SensorId, ref serialNo);
                Console.WriteLine(serialNo + " Serial No.");
                if (rc != 0)
                    textBox8.Text = "Error!";
                else
                    textBox8.Text = serialNo;

                // info_string is reused for each query, and each result is copied to its text box
                // before the next call overwrites it.
                rc = DRAVANIA.getSwVersion(SensorId, ref info_string);
                Console.WriteLine(info_string + " Sw version");
                if (rc != 0)
                    textBox11.Text = "Error!";
                else
                    textBox11.Text = info_string;

                rc = DRAVANIA.getHwVersion(SensorId, ref info_string);
                Console.WriteLine(info_string + " Hw version");
                if (rc != 0)
                    textBox12.Text = "Error!";
                else
                    textBox12.Text = info_string;

                rc = DRAVANIA.getSensorType(SensorId, ref info_string);
                Console.WriteLine(info_string + " Part Number");
                if (rc != 0)
                    textBox6.Text = "Error!";
                else
                    textBox6.Text = info_string;
            }
        }

        /// <summary>
        /// Shows only the live view. Across the show handlers, the disabled button marks the
        /// current view: button13 live, button10 profile, button14 intensity, button15 llt.
        /// </summary>
        private void show_live_buttonClick(object sender, RoutedEventArgs e)
        {
            liveDispImg.Visibility = Visibility.Visible;
            profDispImg.Visibility = Visibility.Hidden;
            intenDispImg.Visibility = Visibility.Hidden;
            lltDispImg.Visibility = Visibility.Hidden;
            border1.Visibility = Visibility.Visible;
            button13.IsEnabled = false;
            button10.IsEnabled = true;
            button14.IsEnabled = true;
            button15.IsEnabled = true;
        }

        private void show_profile_buttonClick(object sender, RoutedEventArgs e)
        {
            liveDispImg.Visibility = Visibility.Hidden;
            profDispImg.Visibility = Visibility.Visible;
            intenDispImg.Visibility = Visibility.Hidden;
            lltDispImg.Visibility = Visibility.Hidden;
            border1.Visibility = Visibility.Visible;
            button13.IsEnabled = true;
            button10.IsEnabled = false;
            button14.IsEnabled = true;
            button15.IsEnabled = true;
        }

        private void show_intens_buttonClick(object sender, RoutedEventArgs e)
        {
            liveDispImg.Visibility = Visibility.Hidden;
            profDispImg.Visibility = Visibility.Hidden;
            intenDispImg.Visibility = Visibility.Visible;
            lltDispImg.Visibility = Visibility.Hidden;
            border1.Visibility = Visibility.Visible;
            button13.IsEnabled = true;
            button10.IsEnabled = true;
            button14.IsEnabled = false;
            button15.IsEnabled = true;
        }

        private void show_llt_buttonClick(object sender, RoutedEventArgs e)
        {
            liveDispImg.Visibility = Visibility.Hidden;
            profDispImg.Visibility = Visibility.Hidden;
            intenDispImg.Visibility = Visibility.Hidden;
            lltDispImg.Visibility = Visibility.Visible;
            border1.Visibility = Visibility.Visible;
            button13.IsEnabled = true;
            button10.IsEnabled = true;
            button14.IsEnabled = true;
            button15.IsEnabled = false;

        }

        /// <summary>
        /// Hides all four image views and their frame border.
        /// </summary>
        public void hide_images()
        {
            liveDispImg.Visibility = Visibility.Hidden;
            profDispImg.Visibility = Visibility.Hidden;
            intenDispImg.Visibility = Visibility.Hidden;
            lltDispImg.Visibility = Visibility.Hidden;
            border1.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Sends the state of both output check boxes to outputs 0 and 1. A check box whose
        /// IsChecked is null sends nothing for its output.
        /// </summary>
        private void output_Check(object sender, RoutedEventArgs e)
        {
            if (output0.IsChecked == true)
                DRAVANIA.setOutput(SensorId, 0, DRAVANIA.Constants.IO_HIGH);
            else if (output0.IsChecked == false)
                DRAVANIA.setOutput(SensorId, 0, DRAVANIA.Constants.IO_LOW);
            if (output1.IsChecked == true)
                DRAVANIA.setOutput(SensorId, 1, DRAVANIA.Constants.IO_HIGH);
            else if (output1.IsChecked == false)
                DRAVANIA.setOutput(SensorId, 1, DRAVANIA.Constants.IO_LOW);
        }

        /// <summary>
        /// Returns true only if every character is a digit. An empty string has no characters to
        /// test, so it returns true.
        /// </summary>
        private bool areAllValidNumericChars(string str)
        {
            bool ret = true;
            int l = str.Length;
            for (int i = 0; i < l; i++)
            {
                char c = str[i];
                ret &= char.IsDigit(c);
            }
            return ret;
        }

        /// <summary>
        /// Marking the event handled stops any non-digit text from reaching the text box.
        /// </summary>
        private void previewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !areAllValidNumericChars(e.Text);
            base.OnPreviewTextInput(e);
        }

        /// <summary>
        /// Validates the ROI text boxes, writes corrected values back into them, and sends the ROI
        /// only while connected. It does nothing until a parameter file has been loaded.
        /// </summary>
        private void setROI_Clicked(object sender, RoutedEventArgs e)
        {
            if (param_loaded == false) return;
            // Empty boxes become "0", so they parse as 0 instead of going through the failure
            // path.
            if (textBox1.Text == "")
                textBox1.Text = "0";
            if (textBox2.Text == "")
                textBox2.Text = "0";
            if (textBox3.Text == "")
                textBox3.Text = "0";
            if (textBox4.Text == "")
                textBox4.Text = "0";

            if (!int.TryParse(textBox1.Text, out inpWidth)) inpWidth = -1; // no int: out of range, set back below
            if (!int.TryParse(textBox2.Text, out inpHeight)) inpHeight = -1;
            if (!int.TryParse(textBox3.Text, out inpStartX)) inpStartX = -1;
            if (!int.TryParse(textBox4.Text, out inpStartY)) inpStartY = -1;

            // When connected, each value is clamped against the real sensor size read just below.
            if (DRAVANIA.getConnectionState(SensorId) == (int)DRAVANIA.ConnState.CONN_CONNECTED)
            {
                DRAVANIA.getSensorSize(SensorId, ref actsenswidth, ref actsensheight);

                // A negative or too-large width becomes the full sensor width. A width of 0 passes
                // this check.
                if (inpWidth < 0 || inpWidth > actsenswidth)
                {
                    inpWidth = actsenswidth;
                    textBox1.Text = inpWidth.ToString();
                }

                if (inpHeight < 0 || inpHeight > actsensheight)
                {
                    inpHeight = actsensheight;
                    textBox2.Text = inpHeight.ToString();
                }

                // A start position outside the sensor is reset to 0.
                if (inpStartX < 0 || inpStartX >= actsenswidth)
                {
                    inpStartX = 0;
                    textBox3.Text = inpStartX.ToString();
                }

                if (inpStartY < 0 || inpStartY >= actsensheight)
                {
                    inpStartY = 0;
                    textBox4.Text = inpStartY.ToString();
                }

                // Width and start X are rounded down to multiples of 8. For example, width 1285
                // becomes 1280, start 13 becomes 8, and width 5 becomes 0.
                if ((inpWidth % 8) != 0)
                {
                    inpWidth -= inpWidth % 8;
                    textBox1.Text = inpWidth.ToString();
                }

                if ((inpStartX % 8) != 0)
                {
                    inpStartX -= inpStartX % 8;
                    textBox3.Text = inpStartX.ToString();
                }
                // After sending, roiSet makes later captures send this ROI again instead of the
                // full sensor size.
                DRAVANIA.setImager(SensorId, inpStartX, inpStartY, inpWidth, inpHeight, gainEnable, gain);
                roiSet = true;
            }
            else
            {
                // When not connected, the limits are the default 1280 × 1024. No multiple-of-8
                // rounding is done, nothing is sent, and roiSet is unchanged.
                if (inpWidth < 0 || inpWidth > 1280)
                {
                    inpWidth = 1280;
                    textBox1.Text = inpWidth.ToString();
                }

                if (inpHeight < 0 || inpHeight > 1024)
                {
                    inpHeight = 1024;
                    textBox2.Text = inpHeight.ToString();
                }

                if (inpStartX < 0 || inpStartX >= 1280)
                {
                    inpStartX = 0;
                    textBox3.Text = inpStartX.ToString();
                }

                if (inpStartY < 0 || inpStartY >= 1024)
                {
                    inpStartY = 0;
                    textBox4.Text = inpStartY.ToString();
                }
            }
        }

        /// <summary>
        /// Reads both exposure boxes and the double-exposure check box, and sends them only while
        /// connected. It does nothing until parameters are loaded.
        /// </summary>
        private void set_Exposure_Click(object sender, RoutedEventArgs e)
        {
            if (param_loaded == false) return;
            if (textBox5.Text == "")
                textBox5.Text = "0";
            if (textBox7.Text == "")
                textBox7.Text = "0";

            if (!int.TryParse(textBox5.Text, out expSmall)) expSmall = -1; // no int: out of range, set back below
            if (!int.TryParse(textBox7.Text, out expLarge)) expLarge = -1;
            // The check box state becomes the 0/1 flag sent with the exposure values.
            if (checkBox2.IsChecked == true)
                enDoubleExpo = 1;
            else
                enDoubleExpo = 0;

            if (DRAVANIA.getConnectionState(SensorId) == (int)DRAVANIA.ConnState.CONN_CONNECTED)
            {
                // Only a lower bound of 0 is enforced. Upper limits are left to the sensor.
                if (expSmall < 0)
                {
                    expSmall = 0;
                    textBox5.Text = expSmall.ToString();
                }

                if (expLarge < 0)
                {
                    expLarge = 0;
                    textBox7.Text = expLarge.ToString();
                }
                // expSet makes later captures send these values again instead of reading the
                // sensor's exposure.
                DRAVANIA.setExposure(SensorId, enDoubleExpo, expSmall, expLarge);
                expSet = true;
            }
        }

        /// <summary>
        /// Restarts the sensor in live-image mode. It stops the sensor, loads the live-image
        /// parameter file, applies the exposure, clears the live view and starts the sensor. The
        /// ROI is applied inside config_Param_Func.
        /// </summary>
        private void captureImage_Click(object sender, MouseButtonEventArgs e)
        {
            int rc;
            if (DRAVANIA.getConnectionState(SensorId) != (int)DRAVANIA.ConnState.CONN_CONNECTED) return;

            // The stop and start buttons of the profile mode are swapped back before the live
            // parameter file is loaded on the call below.
            rc = DRAVANIA.stopSensor(SensorId);
            button17.Visibility = Visibility.Hidden;
            button11.Visibility = Visibility.Visible;
            // load params from file
            config_Param_Func((int)DRAVANIA.CONFIG_PARFILES.PAR_SR7000_LIVEIMAGE);
            // As in captureProfile_Click, the exposure is handled only after a successful
            // parameter load.
            if (param_loaded == true)
            {
                button18.IsEnabled = true;
                button1.IsEnabled = true;
                if (expSet == false)
                {
                    rc = DRAVANIA.getExposure(SensorId, ref enDoubleExpo, ref expSmall, ref expLarge);
                    if (rc == 0)
                    {
                        if (enDoubleExpo == 1)
                            checkBox2.IsChecked = true;
                        else
                            checkBox2.IsChecked = false;
                        textBox5.Text = expSmall.ToString();
                        textBox7.Text = expLarge.ToString();
                        if (checkBox2.IsChecked == false)
                        {
                            textBox7.IsEnabled = false;
                        }
                        else
                        {
                            textBox7.IsEnabled = true;
                        }
                    }
                }
                else
                {
                    rc = DRAVANIA.setExposure(SensorId, enDoubleExpo, expSmall, expLarge);
                }
            }
            // Clearing first keeps an old frame from showing until the first new live frame is
            // displayed.
            liveDispImg.Source = null;
            rc = DRAVANIA.startSensor(SensorId);
            // button19 now replaces button2 as the visible control for live capture.
            button2.Visibility = Visibility.Hidden;
            button19.Visibility = Visibility.Visible;
            liveDispImg.Visibility = Visibility.Visible;
            profDispImg.Visibility = Visibility.Hidden;
            intenDispImg.Visibility = Visibility.Hidden;
            lltDispImg.Visibility = Visibility.Hidden;
            border1.Visibility = Visibility.Visible;
            button13.IsEnabled = false;
            button10.IsEnabled = true;
            button14.IsEnabled = true;
            button15.IsEnabled = true;
        }

        /// <summary>
        /// Shows the setup page and refreshes its fields from the sensor. It also recomputes divX
        /// and divY from the sensor size, which both display threads use to shrink frames.
        /// </summary>
        private void setup_Click(object sender, MouseButtonEventArgs e)
        {
            canvas1.Visibility = Visibility.Visible;
            grid4.Visibility = Visibility.Hidden;
            grid5.Visibility = Visibility.Visible;
            grid6.Visibility = Visibility.Visible;
            border1.Visibility = Visibility.Visible;
            image1.Visibility = Visibility.Hidden;
            button13.IsEnabled = false;
            button10.IsEnabled = false;
            button14.IsEnabled = false;
            button15.IsEnabled = false;
            liveDispImg.Visibility = Visibility.Hidden;
            profDispImg.Visibility = Visibility.Hidden;
            intenDispImg.Visibility = Visibility.Hidden;
            lltDispImg.Visibility = Visibility.Hidden;
            if (checkBox2.IsChecked == true)
                textBox7.IsEnabled = true;
            else
                textBox7.IsEnabled = false;
            // The ROI and exposure apply buttons stay disabled until a parameter file has been
            // loaded.
            if (param_loaded == false)
            {
                button18.IsEnabled = false;
                button1.IsEnabled = false;
            }
            // All button pairs are reset to their idle state: laser on, start profile and start
            // live are shown.
            button12.Visibility = Visibility.Visible;
            button22.Visibility = Visibility.Hidden;
            button11.Visibility = Visibility.Visible;
            button17.Visibility = Visibility.Hidden;
            button2.Visibility = Visibility.Visible;
            button19.Visibility = Visibility.Hidden;
            // The border is reset to the full display size until a frame arrives and resizes it.
            border1.Height = MaxDispY;
            border1.Width = MaxDispX;

            int status = DRAVANIA.getConnectionState(SensorId);
            if (status == (int)DRAVANIA.ConnState.CONN_CONNECTED)
            {
                /* get sensor size */
                int rc = DRAVANIA.getSensorSize(SensorId, ref inpWidth, ref inpHeight);
                if (rc == 0)
                {
                    textBox1.Text = inpWidth.ToString();
                    textBox2.Text = inpHeight.ToString();
                    textBox3.Text = 0.ToString();
                    textBox4.Text = 0.ToString();
                    // Halve until the size fits the display box. For example, width 1280 with
                    // MaxDispX 376 gives 640 and then 320, so divX = 4. Height 1024 with MaxDispY
                    // 240 gives 512, 256 and then 128, so divY = 8.
                    divX = 1;
                    divY = 1;
                    var widt = inpWidth;
                    while (widt > MaxDispX)
                    {
                        widt /= 2;
                        divX *= 2;
                    }
                    var heigt = inpHeight;
                    while (heigt > MaxDispY)
                    {
                        heigt /= 2;
                        divY *= 2;
                    }
                }
                else
                {
                    // If the size cannot be read, the entry shows the 1280 × 1024 default and divX
                    // and divY keep their earlier values.
                    textBox1.Text = 1280.ToString();
                    textBox2.Text = 1024.ToString();
                    textBox3.Text = 0.ToString();
                    textBox4.Text = 0.ToString();
                }

                // The setup controls show the sensor's current exposure, and textBox7 is enabled
                // only for double exposure.
                rc = DRAVANIA.getExposure(SensorId, ref enDoubleExpo, ref expSmall, ref expLarge);
                if (rc == 0)
                {
                    if (enDoubleExpo == 1)
                        checkBox2.IsChecked = true;
                    else
                        checkBox2.IsChecked = false;
                    textBox5.Text = expSmall.ToString();
                    textBox7.Text = expLarge.ToString();
                    if (checkBox2.IsChecked == false)
                    {
                        textBox7.IsEnabled = false;
                    }
                    else
                    {
                        textBox7.IsEnabled = true;
                    }
                }

            }
        }

        /// <summary>
        /// Enables the laser in continuous mode without changing its control source. On success,
        /// button12 is swapped for button22, the laser-off button.
        /// </summary>
        private void laser_On_Click(object sender, RoutedEventArgs e)
        {
            int rc = 0;
            int status = DRAVANIA.getConnectionState(SensorId);
            if (status == (int)DRAVANIA.ConnState.CONN_CONNECTED)
            {
                rc = DRAVANIA.setLaser(SensorId, DRAVANIA.Constants.LASER_CONTINOUS, DRAVANIA.Constants.LASER_DONOTCHANGE, DRAVANIA.Constants.LASER_ENABLE, 100);
                if (rc == 0)
                {
                    button12.Visibility = Visibility.Hidden;
                    button22.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Disables the laser with the same mode arguments. On success, button22 is swapped back to
        /// button12.
        /// </summary>
        private void laser_Off_Click(object sender, RoutedEventArgs e)
        {
            int rc = 0;
            int status = DRAVANIA.getConnectionState(SensorId);
            if (status == (int)DRAVANIA.ConnState.CONN_CONNECTED)
            {
                rc = DRAVANIA.setLaser(SensorId, DRAVANIA.Constants.LASER_CONTINOUS, DRAVANIA.Constants.LASER_DONOTCHANGE, DRAVANIA.Constants.LASER_DISABLE, 100);
                if (rc == 0)
                {
                    button12.Visibility = Visibility.Visible;
                    button22.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// The second exposure box is editable only while double exposure is checked.
        /// </summary>
        private void doubleExposureEnabled(object sender, RoutedEventArgs e)
        {
            if (checkBox2.IsChecked == true)
                textBox7.IsEnabled = true;
            else
                textBox7.IsEnabled = false;
        }
    }
}
