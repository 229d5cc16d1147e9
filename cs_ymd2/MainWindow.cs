/*
 * Drives a sensor through the csDRAVANIA wrapper from a WPF window: buttons connect, load
 * parameter files, set the region of interest, exposure, laser and outputs, and start or stop
 * acquisition in live-image or profile mode. Wrapper callbacks copy each frame into static buffers
 * and then raise livValid or profValid, and the profile callback also queues a packet on
 * GlobalVariables.PacketQueue. Two endless background threads started in the constructor poll
 * those flags, downsample by divX and divY, build frozen bitmaps and hand them to the UI through
 * the dispatcher before clearing the flag. A 250 ms timer turns the states stored by statusHandle
 * into connection, heartbeat and input indicators. The callbacks are registered only by
 * initialize_API_Click, and several handlers return early unless getConnectionState reports a
 * connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using csDRAVANIA = SyreLor.DRAVANIA;   /////// Changing the name of DRAVANIA class in C# Wrapper to csDRAVANIA to avoid         
                                      /////// any conflict when using it in an application that uses the C# Wrapper. 
using System.Threading;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using System.IO;
using System.Windows.Forms;




namespace CSharp_UI
{
  public partial class MainWindow : Window
    {


    /// <summary>
    /// Size and start column of the frame held in Imagedata, written by callBk_LiveImage before it
    /// sets livValid and read by display_imageThread.
    /// </summary>
    public static int livWidth = 0;
    public static int livHeight = 0;
    public static int livStartX = 0;
    /// <summary>
    /// Handshake flag for the live buffer: 0 means the callback may overwrite Imagedata, 1 means a
    /// frame waits for display_imageThread, which resets it to 0. Frames that arrive while it is 1
    /// are dropped. volatile makes each polling thread read the current value on every pass.
    /// </summary>
    public static volatile int livValid = 0;

    /// <summary>
    /// Capacity of the live buffers in samples, 2880*752 = 2,165,760; a frame whose height*width
    /// exceeds this makes Array.Copy throw in the callback.
    /// </summary>
    public const int livImgMaxHeight = 2880;
    public const int livImgMaxWidth = 752;
    public static short[] Imagedata = new short[livImgMaxHeight * livImgMaxWidth];
    /// <summary>
    /// Imagedatacp holds the downsampled 8-bit frame passed to BitmapSource.Create; it is reused
    /// for every frame and only its first (livWidth/divX)*(livHeight/divY) bytes are meaningful.
    /// </summary>
    public static byte[] Imagedatacp = new byte[livImgMaxHeight * livImgMaxWidth];

    /// <summary>
    /// Capacity of the profile buffers, 5000*1204 samples each. profData, intensData and lltData
    /// receive raw callback data; the three arrays ending in cp hold the column-reduced, rescaled
    /// copies drawn by display_profileThread.
    /// </summary>
    public const int profMaxHeight = 5000;
    public const int profMaxWidth = 1204;
    public static short[] profData = new short[profMaxHeight * profMaxWidth];
    public static short[] intensData = new short[profMaxHeight * profMaxWidth];
    public static short[] lltData = new short[profMaxHeight * profMaxWidth];
    public static short[] profDatacp = new short[profMaxHeight * profMaxWidth];
    public static short[] intensDatacp = new short[profMaxHeight * profMaxWidth];
    public static short[] lltDatacp = new short[profMaxHeight * profMaxWidth];
    public static int profWidth = 0;
    public static int profHeight = 0;
    public static int profStartX = 0;
    /// <summary>
    /// Same handshake as livValid, covering the three profile buffers and the queued packet.
    /// </summary>
    public static volatile int profValid = 0;


    /// <summary>
    /// Heartbeat state: statusHandle counts heartbeat messages in alivecnt, dispatcherTimer_Tick
    /// compares it with alivecnt1, its value at the previous tick, and counts unchanged ticks in
    /// alivetout; aliveevent is the blink state shown on rectangle11.
    /// </summary>
    public static int alivecnt = 0;
    public static bool alive = false;
    public static bool aliveevent = false;
    public static int alivecnt1 = 0;
    public static int alivetout = 0;

    public static int config_var = 0;
    /// <summary>
    /// Gain settings passed to setImager together with a user ROI; the full-sensor paths pass 0, 0
    /// instead.
    /// </summary>
    public static int gainEnable = 0;
    public static int gain = 0;

    private static Image img = new Image();
    /// <summary>
    /// SensorId is the handle every wrapper call uses; connect_Sensor_Click copies it from
    /// SensorId1, the value returned by connectSensor.
    /// </summary>
    private static int SensorId = 0;
    private static int SensorId1 = 0;
    private static int SensorId2 = 0;

    /// <summary>
    /// Connection state value that getConnectionState results are compared against throughout the
    /// window.
    /// </summary>
    private const int StsConnected = csDRAVANIA.Constants.STATE_CAMERA_CONNECTED;

    /// <summary>
    /// roiSet and expSet record that the user has applied an ROI or an exposure, so later mode
    /// switches send those values again instead of reading the sensor's current ones.
    /// </summary>
    public static bool roiSet = false;
    public static bool expSet = false;
    /// <summary>
    /// Decimation steps for display: every divX-th column and divY-th row is kept. setup_Click
    /// doubles them until the reduced size fits within MaxDispX by MaxDispY.
    /// </summary>
    public static int divX = 1;
    public static int divY = 1;
    public static int MaxDispX = 376;
    public static int MaxDispY = 240;
    public static bool laseron = false;






    /// <summary>
    /// Digital input states decoded from bits 8 to 11 of IO status messages by statusHandle and
    /// shown on rectangle7 to rectangle10.
    /// </summary>
    public static bool in0 = false;
    public static bool in1 = false;
    public static bool in2 = false;
    public static bool in3 = false;
    public static int x;
    public static int y;
    /// <summary>
    /// ExePath is the application base directory; parts and lastWord hold its split folders and its
    /// final folder name, and exeApiFlag chooses whether resource files are looked up relative to
    /// ExePath or to projectDir.
    /// </summary>
    public static string ExePath;
    public static string lastWord;
    public static string[] parts;
    public static bool exeApiFlag;

    public static bool testop;

    /// <summary>
    /// Actual sensor size, read by setROI_Clicked to clamp the requested ROI.
    /// </summary>
    int actsenswidth;
    int actsensheight;

    /// <summary>
    /// Requested ROI in sensor pixels, parsed from textBox1 to textBox4 and sent with setImager;
    /// setup_Click and the full-sensor paths overwrite width and height with the values from
    /// getSensorSize.
    /// </summary>
    public static int inpWidth = 1;
    public static int inpHeight = 1;
    public static int inpStartX = 0;
    public static int inpStartY = 0;



    /// <summary>
    /// Exposure values and the double-exposure switch (0 or 1), exchanged with getExposure and
    /// setExposure and shown in textBox5, textBox7 and checkBox2.
    /// </summary>
    public static int expSmall = 0;
    public static int expLarge = 10000;
    public static int enDoubleExpo = 0;





/// <summary>
/// Set once sendParsToCam succeeds in config_Param_Func; nothing in this window sets it back to
/// false. The ROI and exposure buttons do nothing until it is true.
/// </summary>
public static bool param_loaded = false;

    /// <summary>
    /// Live-image callback registered in initialize_API_Click and invoked by the wrapper. It copies
    /// a frame only when livValid is 0 and returns 0 in every case.
    /// </summary>
    public static int callBk_LiveImage(int SensorId, int dattyp, int startX, int height, int width, [
      In] [
      Out] ref
      short[] data)
    {
      ///////////////Copy live image data to buffer.//////////////////
      if (livValid == 0)
        {
        // A fresh zero-filled array replaces Imagedata, so samples past height*width from an
        // earlier, larger frame do not linger. The size fields are written before livValid is set
        // to 1, so the display thread reads the new size once it sees the flag.
        Imagedata = Enumerable.ToArray(Enumerable.Repeat((short) 0, livImgMaxHeight*livImgMaxWidth));
        Array.Copy(data, Imagedata, height*width);
        livWidth = width;
        livHeight = height;
        livStartX = startX;
        livValid = 1;
        }

      return 0;
    }

    /// <summary>
    /// Profile callback for the sensor's default mode: with profValid at 0 it copies the profile,
    /// intensity and llt data for display and queues a packet built from the call's arguments;
    /// otherwise the frame is neither shown nor queued.
    /// </summary>
    public static int callBk_default(int sensorId, int dattyp, int startX, int height, int width, [
      In] [
      Out] ref
      short[] profile, [
      In] [
      Out] ref
      short[] intensity, [
      In] [
      Out] ref
      short[] llt, int numExtData, [
      In] [
      Out] ref
      int[] extData)
    {
      ////////////////Copy 3D data to profile buffer.//////////
      if (profValid == 0)
        {
        // The display copy profDatacp is replaced by a zero-filled array, while profData,
        // intensData and lltData are overwritten only in their first height*width samples.
        profDatacp = Enumerable.ToArray(Enumerable.Repeat((short) 0, profMaxHeight*profMaxWidth));
        Array.Copy(profile, profData, height*width);
        Array.Copy(intensity, intensData, height*width);
        Array.Copy(llt, lltData, height*width);
        profWidth = width;
        profHeight = height;
        profStartX = startX;
        // profValid is raised after the size fields, so display_profileThread sees dimensions that
        // match the copied data.
        profValid = 1;


                // The packet carries every callback argument. It is built only inside the
                // profValid test, so packets are queued at the same rate at which frames are taken
                // for display.
                csSR_PacketSend packet = new csSR_PacketSend();

        packet.sensorId = sensorId;
        packet.dattyp = dattyp;
        packet.startX = startX;
        packet.height = height;
        packet.width = width;
        packet.profile = profile;
        packet.intensity = intensity;
        packet.llt = llt;
        packet.numExtData = numExtData;
        packet.extData = extData;
        GlobalVariables.count++;
        // Locking the queue object serializes this Enqueue with any other code that locks the same
        // queue; the queue is created in the constructor, before any callback can be registered.
        lock (GlobalVariables.PacketQueue)
          {
          GlobalVariables.PacketQueue.Enqueue(packet);
          }
        }
      return 0;
    }




    /// <summary>
    /// Status callback passed to init. For IO data messages, bits 8 to 11 of msgdata2 become in0 to
    /// in3; for example msgdata2 = 0x500 sets in0 and in2 and clears in1 and in3.
    /// </summary>
    public static int statusHandle(int SensorId, int msgType, int msgdata1, int msgdata2, string msg)
    {
      if (msgType == csDRAVANIA.Constants.MSGTYPE_DATA && msgdata1 == csDRAVANIA.Constants.DATATYPE_IO)
        {
        if ((msgdata2 & (1 << 8)) > 0) in0 = true; else in0 = false;
        if ((msgdata2 & (1 << 9)) > 0) in1 = true; else in1 = false;
        if ((msgdata2 & (1 << 10)) > 0) in2 = true; else in2 = false;
        if ((msgdata2 & (1 << 11)) > 0) in3 = true; else in3 = false;
        }

      // A data message whose msgdata1 equals 1 counts as a heartbeat; every message failing this
      // test has its text written to the console.
      if (msgType == csDRAVANIA.Constants.MSGTYPE_DATA && msgdata1 == 1)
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

    /// <summary>
    /// Second window of type Form1, created together with this window and shown at the end of the
    /// constructor.
    /// </summary>
    Form1 FormTest = new Form1();

    /// <summary>
    /// Parent of the working directory's parent; combined with the \..\resources suffix used below,
    /// resource files are looked up three directory levels above the working directory.
    /// </summary>
    string projectDir = Directory.GetParent(Directory.GetCurrentDirectory()).Parent.FullName;

    /// <summary>
    /// The callbacks are held in instance fields so the same delegate objects stay referenced for
    /// as long as the window exists after being handed to the wrapper.
    /// </summary>
    csDRAVANIA.StatusCB statuscb = statusHandle;
    csDRAVANIA.CBFunc CB_liveimg = callBk_LiveImage;
    csDRAVANIA.CBFuncDefaultMode CB_default = callBk_default;



    public MainWindow()
    {
      InitializeComponent();

     // The packet queue must exist before callBk_default can run, and that callback is registered
     // only later by initialize_API_Click.
     GlobalVariables.PacketQueue = new Queue<csSR_PacketSend>();

      // button9 stays disabled until initialize_API_Click succeeds.
      button8.IsEnabled = true;
      button9.IsEnabled = false;

      button16.Visibility = Visibility.Hidden;

      button17.Visibility = Visibility.Hidden;
      button19.Visibility = Visibility.Hidden;

      liveDispImg.Visibility = Visibility.Hidden;
      profDispImg.Visibility = Visibility.Hidden;
      intenDispImg.Visibility = Visibility.Hidden;
      lltDispImg.Visibility = Visibility.Hidden;
      image1.Visibility = Visibility.Visible;

      rectangle1.Fill = Brushes.Gainsboro;
      rectangle2.Fill = Brushes.Gainsboro;
      rectangle11.Fill = Brushes.Gainsboro;
      rectangle7.Fill = Brushes.Gainsboro;
      rectangle8.Fill = Brushes.Gainsboro;
      rectangle9.Fill = Brushes.Gainsboro;
      rectangle10.Fill = Brushes.Gainsboro;


      // Default ROI text of 1280 by 1024 starting at 0, 0, the same fallback setup_Click uses when
      // the sensor size cannot be read.
      textBox1.Text = 1280.ToString();
      textBox2.Text = 1024.ToString();
      textBox3.Text = 0.ToString();
      textBox4.Text = 0.ToString();

      // BaseDirectory ends with a backslash, so the last element of parts is empty and
      // parts[Length - 2] is the final folder name; for a base directory ending in \bin\ the split
      // ends with "bin" and "", giving lastWord "bin" and exeApiFlag true.
      ExePath = AppDomain.CurrentDomain.BaseDirectory;
      parts = ExePath.Split('\\');
      lastWord = parts[parts.Length - 2];
      if (lastWord == "bin" || lastWord == "binx64") exeApiFlag = true;
      else exeApiFlag = false;

      hide_images();

      canvas1.Background = tabControl1.Background;
      ImageBrush b = new ImageBrush();
    // Background and image1 pictures come from the Images folder, found through projectDir or one
    // level above ExePath depending on exeApiFlag; the same choice picks the LUT and parameter
    // files elsewhere.
    if (!exeApiFlag) {

        b.ImageSource = new BitmapImage(new Uri(projectDir + @"\..\resources\sr_api_csharp_demo\Images\gui_API_Demo.png", UriKind.Absolute));
        this.Background = b;
        image1.Source = new BitmapImage(new Uri(projectDir + @"\..\resources\sr_api_csharp_demo\Images\GUI_Custcare.png", UriKind.Absolute));
    }
    else
    {
        string background_image_loc = (ExePath + @"..\resources\sr_api_csharp_demo\Images\gui_API_Demo.png");
        string custCare_image_loc = (ExePath + @"..\resources\sr_api_csharp_demo\Images\GUI_Custcare.png"); 
        b.ImageSource = new BitmapImage(new Uri(background_image_loc, UriKind.Absolute));
        this.Background = b;
        image1.Source = new BitmapImage(new Uri(custCare_image_loc, UriKind.Absolute));
    }

      // Both display threads are endless foreground loops, and each spin-wait returns once its
      // thread reports IsAlive. Because foreground threads keep the process running, the close
      // paths end it with Environment.Exit.
      Thread thread = new Thread(display_imageThread);
      thread.Start();
      Console.WriteLine("main thread: Starting liveThread...");
      do //Wait until live image thread starts
        {
        } while (thread.IsAlive != true);

      Thread thread2 = new Thread(display_profileThread);
      thread2.Start(); //start profile thread
      Console.WriteLine("main thread: Starting ProfileThread...");
      do //Wait until profile image thread starts
        {
        } while (thread2.IsAlive != true);


      // The timer is created on the UI thread, so dispatcherTimer_Tick also runs there, every 250
      // ms.
      var dispatcherTimer = new System.Windows.Threading.DispatcherTimer(); //Create Dispatcher Timer
      dispatcherTimer.Tick += dispatcherTimer_Tick; //event handler
      dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 250); // 0.25 second 
      dispatcherTimer.Start();

      FormTest.Show();

      }


    private void dispatcherTimer_Tick(object sender, EventArgs e)
    {
      int ConnectionState = csDRAVANIA.getConnectionState(MainWindow.SensorId);
      // While connected and with a heartbeat seen, aliveevent flips each tick, blinking
      // rectangle11 with a 500 ms period. alivetout counts ticks in which alivecnt did not change;
      // after 10 such ticks (2.5 s) the indicator is forced grey on every tick until a new
      // heartbeat raises alivecnt.
      if (ConnectionState == StsConnected && alive == true)
        {
        aliveevent = !aliveevent;
        if (alivecnt1 == alivecnt) alivetout++;
        else alivetout = 0;
        alivecnt1 = alivecnt;
        if (alivetout > 9)
          {
          aliveevent = false;
          }
        }
      else aliveevent = false;

      // The tick already runs on the UI thread, so these Dispatcher.Invoke calls carry out the
      // fill change directly.
      if (aliveevent) {
        rectangle11.Dispatcher.Invoke((Action)(() => { rectangle11.Fill = Brushes.LimeGreen; }));
      }
      else {
        rectangle11.Dispatcher.Invoke((Action)(() => { rectangle11.Fill = Brushes.Gainsboro; }));
      }

      // rectangle2 shows the connection as green or red; the input lamps are refreshed only while
      // connected, so they keep their last colour after a disconnect.
      ConnectionState = csDRAVANIA.getConnectionState(MainWindow.SensorId);
      if (ConnectionState == StsConnected)
        {
        rectangle2.Dispatcher.Invoke((Action)(() => { rectangle2.Fill = Brushes.LimeGreen; }));
        if (in0 == true)
            {
            rectangle7.Dispatcher.Invoke((Action)(() => { rectangle7.Fill = Brushes.LimeGreen; }));

            }
          else
            {
            rectangle7.Dispatcher.Invoke((Action)(() => { rectangle7.Fill = Brushes.Gainsboro; }));

            }

          if (in1 == true)
            {
            rectangle8.Dispatcher.Invoke((Action)(() => { rectangle8.Fill = Brushes.LimeGreen; }));
            }
          else
            {
            rectangle8.Dispatcher.Invoke((Action)(() => { rectangle8.Fill = Brushes.Gainsboro; }));
            }

          if (in2 == true)
            {
            rectangle9.Dispatcher.Invoke((Action)(() => { rectangle9.Fill = Brushes.LimeGreen; }));
            }
          else
            {
            rectangle9.Dispatcher.Invoke((Action)(() => { rectangle9.Fill = Brushes.Gainsboro; }));
            }

          if (in3 == true)
            {
            rectangle10.Dispatcher.Invoke((Action)(() => { rectangle10.Fill = Brushes.LimeGreen; }));
            }
          else
            {
            rectangle10.Dispatcher.Invoke((Action)(() => { rectangle10.Fill = Brushes.Gainsboro; }));
            }

        }
      else
          {
          rectangle2.Dispatcher.Invoke((Action)(() => { rectangle2.Fill = Brushes.Red; }));
          }

  }
  

    /// <summary>
    /// Queries the wrapper version, calls init with the status callback, then registers the
    /// live-image and profile callbacks on their default channels. A failing init returns early
    /// with button9 still disabled; otherwise rectangle1 turns green and button9 is enabled
    /// whatever the two registration calls returned.
    /// </summary>
    private void initialize_API_Click(object sender, RoutedEventArgs e)
    {
      string version = "";

      int ret = csDRAVANIA.getAPIVersion(ref version);
      if (ret != 0)
        {
        
        }
      else
        {
       
        }
      ret = csDRAVANIA.init(statuscb);

      if (ret != 0)
        {
        return;
        }
      else
        {
        
        rectangle1.Fill = Brushes.LimeGreen;
        rectangle2.Fill = Brushes.Gainsboro;
        }

      ret = csDRAVANIA.registerUserCB(csDRAVANIA.Constants.SRCB_CAMDATAMODE, csDRAVANIA.Constants.DEFAULT_LIVEIMAGE_CHANNEL, CB_liveimg);
      if (ret != 0)
        {

        }

      ret = csDRAVANIA.registerUserCB(csDRAVANIA.Constants.SRCB_SENSORDEFAULTMODE, csDRAVANIA.Constants.DEFAULT_PROFILEIMAGE_CHANNEL, CB_default);
      if (ret != 0)
        {

        }

      button9.IsEnabled = true;
    }



    private void window_Loaded(object sender, RoutedEventArgs e)
    {

    }


    /// <summary>
    /// Switches to profile acquisition. The sensor is stopped before reconfiguration;
    /// config_Param_Func(1) loads and sends the profile parameter file; then the ROI and exposure
    /// are reapplied or read back, the LUT is loaded, profile parameters are set and sent, and
    /// startSensor runs last.
    /// </summary>
    private void captureProfile_Click(object sender, RoutedEventArgs e)
    {
            int ret;
            int ConnectionState = csDRAVANIA.getConnectionState(SensorId);
            if (ConnectionState != StsConnected)
            return;
            ret = csDRAVANIA.stopSensor(SensorId);

        button19.Visibility = Visibility.Hidden;
        button2.Visibility = Visibility.Visible;

        config_Param_Func(1);
        if (param_loaded == true)
        {
            button18.IsEnabled = true;
            button1.IsEnabled = true;

            // A user ROI from setROI_Clicked is reapplied; otherwise the imager is set to the full
            // size reported by getSensorSize with gain off.
            if (roiSet) ret = csDRAVANIA.setImager(SensorId, inpStartX, inpStartY, inpWidth, inpHeight, gainEnable, gain);
            else
            {
                ret = csDRAVANIA.getSensorSize(SensorId, ref inpWidth, ref inpHeight);
                ret = csDRAVANIA.setImager(SensorId, 0, 0, inpWidth, inpHeight, 0, 0);
            }

            // Without a user exposure, the sensor's current values are read into the setup
            // controls and textBox7 is enabled only with double exposure; with one, the stored
            // values are sent again.
            if (expSet == false)
            {
                ret = csDRAVANIA.getExposure(SensorId, ref enDoubleExpo, ref expSmall, ref expLarge);
                if (ret == 0)
                {
                    if (enDoubleExpo == 1) checkBox2.IsChecked = true;
                    else checkBox2.IsChecked = false;
                    textBox5.Text = expSmall.ToString();
                    textBox7.Text = expLarge.ToString();
                    if (checkBox2.IsChecked == false) textBox7.IsEnabled = false;
                    else textBox7.IsEnabled = true;
                }
            }
            else
            {
                ret = csDRAVANIA.setExposure(SensorId, enDoubleExpo, expSmall, expLarge);
            }
        }

        // Old profile images are cleared so a stale frame is not shown before the first new one
        // arrives.
        profDispImg.Source = null;
        intenDispImg.Source = null;
        lltDispImg.Source = null;

        // The LUT load, SetParamProfile and sendParsToCam run even when param_loaded is false,
        // since only the connection was checked at the top of the method.
        if (!exeApiFlag) ret = csDRAVANIA.loadLutFromFile(SensorId, projectDir + @"\..\resources\sr_api_csharp_demo\Calibration\SRN_00-00-810.lut");
        else ret = csDRAVANIA.loadLutFromFile(SensorId, ExePath + @"..\resources\sr_api_csharp_demo\Calibration\SRN_00-00-810.lut");
        ret = csDRAVANIA.SetParamProfile(SensorId, 100, 400);
        ret = csDRAVANIA.sendParsToCam(SensorId);
        ret = csDRAVANIA.startSensor(SensorId);

        // button17 replaces button11 and the profile view becomes the visible image, with
        // button10, its own selector, disabled.
        button11.Visibility = Visibility.Hidden;
        button17.Visibility = Visibility.Visible;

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



    /// <summary>
    /// Connects to the wrapper's default IP address and port under the name Sensor0 and stores the
    /// returned handle in SensorId, even when it is negative.
    /// </summary>
    private void connect_Sensor_Click(object sender, RoutedEventArgs e)
    {
        button16.Visibility = Visibility.Visible;
        button9.Visibility = Visibility.Visible;

        string name = "Sensor0";
        SensorId1 = csDRAVANIA.connectSensor(name, csDRAVANIA.Constants.DEFAULT_IP_ADR, csDRAVANIA.Constants.DEFAULT_PORT_NUM);
     

        SensorId = SensorId1;
        if (SensorId < 0)
        {
         
        }

    }


    /// <summary>
    /// Stops acquisition if connected and restores button11 and button2 in place of button17 and
    /// button19, which captureProfile_Click and captureImage_Click show while acquiring.
    /// </summary>
    private void stop_Sensor_Click(object sender, RoutedEventArgs e)
    {
        
            int ret;
            int ConnectionState = csDRAVANIA.getConnectionState(SensorId);
            if (ConnectionState != StsConnected)
          
        return;
        ret = csDRAVANIA.stopSensor(SensorId);
            if (ret != 0)
            {
                
            }
            else
            {
                
            }
        button17.Visibility = Visibility.Hidden;
        button11.Visibility = Visibility.Visible;

        button19.Visibility = Visibility.Hidden;
        button2.Visibility = Visibility.Visible;

     

    }

    /// <summary>
    /// The sensor name is looked up through the handle because disconnectSensor takes a name;
    /// Environment.Exit(0) then ends the process, including the two endless display threads.
    /// </summary>
    private void close_Application_Click(object sender, RoutedEventArgs e)
    {
        string name = "";
        csDRAVANIA.getName(SensorId, ref name);
        csDRAVANIA.disconnectSensor(name);
        System.Environment.Exit(0);
}

    /// <summary>
    /// Same shutdown as the close button, run when the window is closed by other means.
    /// </summary>
    private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        string name = "";
        csDRAVANIA.getName(SensorId,ref name);
        csDRAVANIA.disconnectSensor(name);

        System.Environment.Exit(0);
    }




    /// <summary>
    /// Runs a long list of wrapper calls on a connected sensor and prints each result; flag becomes
    /// 1 when any call whose status is checked returns nonzero. It also changes the sensor: the
    /// laser is enabled, output 1 is driven high and the LUT is loaded.
    /// </summary>
    private void verify_API_Func()
    {
      int flag = 0;
     
      int ConnectionState = csDRAVANIA.getConnectionState(SensorId);
      if (ConnectionState == StsConnected)
        {
        string mac = "";
        int ret = csDRAVANIA.getMACAdr(SensorId, ref mac);

        
        Console.WriteLine(mac + " MAC ID");
                
        
        if (ret != 0) flag = 1;
        string serial = "";
        ret = csDRAVANIA.getSerial(SensorId, ref serial);
                
        Console.WriteLine(serial + " Serial No.");
               
        if (ret != 0) flag = 1;
        string version = "";
        ret = csDRAVANIA.getSwVersion(SensorId, ref version);
               
        Console.WriteLine(version + " Sw version");
               
        if (ret != 0) flag = 1;
        ret = csDRAVANIA.getHwVersion(SensorId, ref version);
               
        Console.WriteLine(version + " Hw version");
               
        if (ret != 0) flag = 1;
        ret = csDRAVANIA.getSensorType(SensorId, ref version);
               
        Console.WriteLine(version + " Part Number");
               
        if (ret != 0) flag = 1;
        int width = 0;
        int height = 0;
        ret = csDRAVANIA.getSensorSize(SensorId, ref width, ref height);
        Console.WriteLine("Width =" + width + " Height =" + height);
               
        if (ret != 0) flag = 1;
        int centerX = 0;
        int centerY = 0;
        ret = csDRAVANIA.getSensorCenterPosition(SensorId, ref centerX, ref centerY);
        Console.WriteLine("Centre X =" + centerX + " Centre Y =" + centerY);
               
        if (ret != 0) flag = 1;

        ret = csDRAVANIA.setLaser(SensorId, csDRAVANIA.Constants.LASER_CONTINOUS, csDRAVANIA.Constants.LASER_SW_ONLY, csDRAVANIA.Constants.LASER_ENABLE, 100);
                
        Console.WriteLine("Laser Set Return" + ret);

        if (ret != 0) flag = 1;

        ret = csDRAVANIA.setOutput(SensorId, 1, csDRAVANIA.Constants.IO_HIGH);

        Console.WriteLine("Set Output 1 value:" + 1);

        if (ret != 0) flag = 1;

        // centerX is reused here to receive the value of input 1.
        ret = csDRAVANIA.getInput(SensorId, 1, ref centerX);

        Console.WriteLine("Input 1 value:" + centerX);

        if (ret != 0) flag = 1;
        int imgStartX = 0;
        int imgStartY = 0;
        int imgWidth = 0;
        int imgHeight = 0;
        int imgGainEnable = 0;
        int imgGain = 0;
        ret = csDRAVANIA.getImager(SensorId, ref imgStartX, ref imgStartY, ref imgWidth, ref imgHeight,
            ref imgGainEnable, ref imgGain);
        Console.WriteLine("GetImager -  " + imgStartX + ":" + imgStartY + ":" + imgWidth + ":" + imgHeight + ":" +
                imgGainEnable + ":" + imgGain);

        if (ret != 0) flag = 1;
        int doubleExpo = 0;
        int expoSmall = 0;
        int expoLarge = 0;
        ret = csDRAVANIA.getExposure(SensorId, ref doubleExpo, ref expoSmall, ref expoLarge);
        Console.WriteLine("GetExposure -  " + doubleExpo + ":" + expoSmall + ":" + expoLarge);

        if (ret != 0) flag = 1;

        int trigMode = 0;
        int trigSource = 0;
        int trigEdge = 0;
        int trigOutputSelect = 0;
        int trigFrq = 0;
        int trigCnt = 0;
        int trigOffset = 0;

        ret = csDRAVANIA.getTrigger(SensorId, ref trigMode, ref trigSource, ref trigEdge,
            ref trigOutputSelect, ref trigFrq, ref trigCnt, ref trigOffset);

        Console.WriteLine("GetTrigger -  " + trigMode + ":" + trigSource + ":" + trigEdge + ":" + trigOutputSelect +
              ":" + trigFrq + ":" + trigCnt + ":" + trigOffset);

        if (ret != 0) flag = 1;
        // getErrorString is asked for the text of a fixed error code, which is then printed.
        ret = csDRAVANIA.getErrorString(-1002, ref version);
                
        Console.WriteLine(version);
               
        if (ret != 0) flag = 1;
        ret = csDRAVANIA.getSensorName(SensorId, ref version);
                
        Console.WriteLine("Factory Name - {0}", version);
               
        if (ret != 0) flag = 1;
        ret = csDRAVANIA.getName(SensorId, ref version);
                
        Console.WriteLine("Sensor Name - {0} ", version);
               
        if (ret != 0) flag = 1;
        ret = csDRAVANIA.getIp(SensorId, ref version);
                
        Console.WriteLine("IP - {0}", version);
               
        if (ret != 0) flag = 1;

        // These getters return their value directly rather than a status code, so their results do
        // not affect flag.
        ret = csDRAVANIA.getPortNum(SensorId);
                
        Console.WriteLine("Port Num " + ret);


        ret = csDRAVANIA.getConnectionState(SensorId);
                
        Console.WriteLine("GetConnectionState " + ret);


        ret = csDRAVANIA.getLaserLightStatus(SensorId);
                
        Console.WriteLine("GetLaserLightStatus " + ret);


        ret = csDRAVANIA.getLaserEnableStatus(SensorId);
                
        Console.WriteLine("GetLaserEnableStatus " + ret);


        ret = csDRAVANIA.getFps(SensorId);
                
        Console.WriteLine("Fps " + ret);



        ret = csDRAVANIA.getTps(SensorId);
                
        Console.WriteLine("Tps " + ret);


        float temp = csDRAVANIA.getTemp(SensorId);
                
        Console.WriteLine("Temp " + temp);

        string pLutLocationFile = "";
        if (!exeApiFlag) {
        pLutLocationFile = projectDir + @"\..\resources\sr_api_csharp_demo\Calibration\SRN_00-00-810.lut";
        } else { pLutLocationFile = (ExePath + @"..\resources\sr_api_csharp_demo\Calibration\SRN_00-00-810.lut"); }

        ret = csDRAVANIA.loadLutFromFile(SensorId, pLutLocationFile);


        if (ret == 0)
        {
            
        }
        if (ret != 0) flag = 1;

        // createWorldData reads from an unmanaged buffer: 752 shorts, each 240, are copied into
        // memory from AllocHGlobal, which is freed right after the call; pWorldData receives the
        // converted points.
        int itemPos = 0;
        int itemCount = livImgMaxWidth;
        IntPtr data = Marshal.AllocHGlobal(itemCount * sizeof(short));
        short[] arr = Enumerable.ToArray(Enumerable.Repeat((short) 240, itemCount));
        Marshal.Copy(arr, 0, data, itemCount);
        csDRAVANIA.SR_3DPOINT[] pWorldData = new csDRAVANIA.SR_3DPOINT[itemCount];

        ret = csDRAVANIA.createWorldData(SensorId, itemPos, itemCount, data, ref pWorldData);
        Marshal.FreeHGlobal(data);
        if (ret == 0)
        {
            
        }
        if (ret != 0) flag = 1;

        short[] intensity = Enumerable.ToArray(Enumerable.Repeat((short) 16, itemCount));
        short[] pX = new short[itemCount];
        short[] pZ = new short[itemCount];

        // remapWorldToMatrix maps the points into pX and pZ using the given X range, maximum Z and
        // X resolution; pResX is 10/1000 = 0.01.
        float pMinX = -28.248173f;
        float pMaxX = 28.12141f;
        float pMaxZ = 30.0f;
        float pResX = 10.0f / 1000.0f;

        ret = csDRAVANIA.remapWorldToMatrix(ref pWorldData, ref intensity, itemCount, pMinX, pMaxX, ref pX, ref pZ, pMaxZ, pResX);
        if (ret == 0)
        {

        }
        if (ret != 0) flag = 1;

       

        if (flag == 1)
        {
            
        }

        }
    }




        /// <summary>
        /// Loads a parameter file and sends it to a connected sensor: par 0 picks the live-image
        /// file, par 1 the 3D fixed-mode file, and any other value leaves ret at -100 so the method
        /// returns before touching the sensor. A failed read also returns early, and param_loaded
        /// becomes true only when sendParsToCam returns 0.
        /// </summary>
        public void config_Param_Func(int par)
        {
            int connState = csDRAVANIA.getConnectionState(SensorId);
            if (connState == StsConnected)
            {
            int ret = -100;
            if (par == 0)
            {
                if (!exeApiFlag) {
                    ret = csDRAVANIA.readCamParsFromFile(projectDir + @"\..\resources\sr_api_csharp_demo\Parameter\SR700_LiveImage.par");

                } else {
                    ret = csDRAVANIA.readCamParsFromFile(ExePath + @"..\resources\sr_api_csharp_demo\Parameter\SR700_LiveImage.par"); 
                }
            }
            else if (par == 1)
            {
                if (!exeApiFlag) {
                    ret = csDRAVANIA.readCamParsFromFile(projectDir + @"\..\resources\sr_api_csharp_demo\Parameter\SR700_3DFixedMode.par");
                } else {
                    ret = csDRAVANIA.readCamParsFromFile(ExePath + @"..\resources\sr_api_csharp_demo\Parameter\SR700_3DFixedMode.par");   
                }
                }

                if (ret != 0) return;

            // setImager comes after readCamParsFromFile and before sendParsToCam; a user ROI is
            // used when roiSet is true, otherwise the full size from getSensorSize with gain off.
            if (roiSet) ret = csDRAVANIA.setImager(SensorId, inpStartX, inpStartY, inpWidth, inpHeight, gainEnable, gain);
            else {
                ret = csDRAVANIA.getSensorSize(SensorId, ref inpWidth, ref inpHeight);
                ret = csDRAVANIA.setImager(SensorId, 0, 0, inpWidth, inpHeight, 0, 0);
                }
            ret = csDRAVANIA.sendParsToCam(SensorId);
            if (ret == 0)
                {
                param_loaded = true;
                }


            }

        }







    /// <summary>
    /// Polls livValid without sleeping; when a frame is ready it keeps every divX-th column of
    /// every divY-th row, casts each sample to a byte, and shows the result as Gray8 in liveDispImg
    /// while clearing the other three images.
    /// </summary>
    public void display_imageThread()
    {
      const double dpi = 96.0;

      while (true)
        {
        if (livValid == 1)
          {


                lock (Imagedata)
                {
                    // Example: livWidth 1280, livHeight 1024, divX 4 and divY 8 give a 320 by 128
                    // image; destination row 1, column 1 reads source index 1*1280*8 + 1*4 =
                    // 10244.
                    for (int j = 0; j < (livHeight / divY); j++)
                    {

                        for (int k = 0; k < (livWidth / divX); k++)
                        {
                            Imagedatacp[j * (livWidth / divX) + k] = (byte)Imagedata[j * livWidth * divY + k * divX];
                        }


                    }


                    // border1 takes the reduced size, capped at MaxDispX by MaxDispY. UI elements
                    // may only be touched on their dispatcher thread, so every change goes through
                    // Dispatcher.Invoke, which blocks this thread until it is done.
                    border1.Dispatcher.Invoke((Action)(() =>
         {
           border1.Height = (livHeight / divY);
           border1.Width = (livWidth / divX);
           if (border1.Height > MaxDispY) border1.Height = MaxDispY;
           if (border1.Width > MaxDispX) border1.Width = MaxDispX;
         }));
                        // Stride equals the reduced width because Gray8 uses one byte per pixel.
                        // Freeze makes the bitmap read-only so it can be handed from this thread
                        // to the UI thread.
                        BitmapSource bmpSrc = BitmapSource.Create(livWidth / divX, livHeight / divY, dpi, dpi, PixelFormats.Gray8, null, Imagedatacp, livWidth / divX);
                        

                        bmpSrc.Freeze();
                        liveDispImg.Dispatcher.Invoke((Action)(() =>
                        {
                            liveDispImg.Source = bmpSrc;
                        }));

                        profDispImg.Dispatcher.Invoke((Action)(() =>
                        {
                            profDispImg.Source = null;
                        }));



                        intenDispImg.Dispatcher.Invoke((Action)(() =>
                        {
                            intenDispImg.Source = null;
                        }));

                        lltDispImg.Dispatcher.Invoke((Action)(() =>
                        {
                            lltDispImg.Source = null;
                        }));
                    }


                // Clearing the flag after the copy and hand-off lets the callback write the next
                // frame.
                livValid = 0;
          }
        }
    }

        /// <summary>
        /// Continuous version of the indicator refresh in dispatcherTimer_Tick, polling the
        /// connection and in0 to in3 with no delay between passes.
        /// </summary>
        public void display_sensorStatusThread()
        { 
        
        while (true) {
            int ConnectionState = csDRAVANIA.getConnectionState(MainWindow.SensorId);
            if (ConnectionState == StsConnected)
            {
                rectangle2.Dispatcher.Invoke((Action)(() => { rectangle2.Fill = Brushes.LimeGreen; }));
                if (in0 == true)
                {
                    rectangle7.Dispatcher.Invoke((Action)(() => { rectangle7.Fill = Brushes.LimeGreen; }));

                }
                else
                {
                    rectangle7.Dispatcher.Invoke((Action)(() => { rectangle7.Fill = Brushes.Gainsboro; }));

                }

                if (in1 == true)
                {
                    rectangle8.Dispatcher.Invoke((Action)(() => { rectangle8.Fill = Brushes.LimeGreen; }));
                }
                else
                {
                    rectangle8.Dispatcher.Invoke((Action)(() => { rectangle8.Fill = Brushes.Gainsboro; }));
                }

                if (in2 == true)
                {
                    rectangle9.Dispatcher.Invoke((Action)(() => { rectangle9.Fill = Brushes.LimeGreen; }));
                }
                else
                {
                    rectangle9.Dispatcher.Invoke((Action)(() => { rectangle9.Fill = Brushes.Gainsboro; }));
                }

                if (in3 == true)
                {
                    rectangle10.Dispatcher.Invoke((Action)(() => { rectangle10.Fill = Brushes.LimeGreen; }));
                }
                else
                {
                    rectangle10.Dispatcher.Invoke((Action)(() => { rectangle10.Fill = Brushes.Gainsboro; }));
                }

            }
            else
            {
                rectangle2.Dispatcher.Invoke((Action)(() => { rectangle2.Fill = Brushes.Red; }));
            }
        }


    }
        /// <summary>
        /// Polls profValid without sleeping; a ready frame keeps every divX-th column of all
        /// profHeight rows of the profile, intensity and llt buffers, stretches each so its largest
        /// value maps near 32767, and shows them as Gray16 images while clearing the live image.
        /// </summary>
        public void display_profileThread()
        {
        const double dpi = 96.0;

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

                            int max = 0;
                            int maxI = 0;
                            int maxL = 0;

                            int scaleP = 1;
                            int scaleI = 1;
                            int scaleL = 1;

                            // The first pass copies the reduced columns and finds each buffer's
                            // maximum; the maxima start at 0, so negative samples never raise
                            // them.
                            for (int i = 0; i < profHeight; i++)
                            {
                                for (int j = 0; j < profWidth/divX; j++)
                                {
                                    profDatacp[(i*(profWidth/divX)) + j] = profData[(i*profWidth) + (j*divX)];
                                    intensDatacp[(i*(profWidth/divX)) + j] = intensData[(i*profWidth) + (j*divX)];
                                    lltDatacp[(i*(profWidth/divX)) + j] = lltData[(i*profWidth) + (j*divX)];
                                    ////find max value for normalization
                                    if (profDatacp[i*(profWidth/divX) + j] > max) max = profDatacp[i*(profWidth/divX) + j];
                                    if (intensDatacp[i*(profWidth/divX) + j] > maxI) maxI = intensDatacp[i*(profWidth/divX) + j];
                                    if (lltDatacp[i*(profWidth/divX) + j] > maxL) maxL = lltDatacp[i*(profWidth/divX) + j];
                                }

                            }
                            

                            // A zero maximum becomes 1 so the division cannot be by zero. Scales
                            // use integer division: a maximum of 1000 gives 32767/1000 = 32, so
                            // 1000 becomes 32000 and 500 becomes 16000.
                            max = (max == 0) ? 1 : max;
                            maxI = (maxI == 0) ? 1 : maxI;
                            maxL = (maxL == 0) ? 1 : maxL;
                            scaleP = 32767/max;
                            scaleI = 32767/maxI;
                            scaleL = 32767/maxL;
                            for (int i = 0; i < profHeight; i++)
                            {
                                for (int j = 0; j < profWidth/divX; j++)
                                {
                                    profDatacp[(i*(profWidth/divX)) + j] = (short) (profDatacp[(i*(profWidth/divX)) + j]*scaleP);
                                    intensDatacp[(i*(profWidth/divX)) + j] = (short) (intensDatacp[(i*(profWidth/divX)) + j]*scaleI);
                                    // The llt values are rescaled from lltData at the same reduced
                                    // position, which holds the same value that was copied into
                                    // lltDatacp.
                                    lltDatacp[(i*(profWidth/divX)) + j] = (short) (lltData[(i*profWidth) + (j*divX)]*scaleL);
                                }
                            }

                            // Only columns are reduced here, not rows, so border1's height is
                            // profHeight capped at MaxDispY.
                            border1.Dispatcher.Invoke((Action)(() =>
                            {
                                border1.Height = profHeight;
                                border1.Width = (profWidth/divX);
                                if (border1.Height > MaxDispY) border1.Height = MaxDispY;
                                if (border1.Width > MaxDispX) border1.Width = MaxDispX;
                            }));

                            //Convert 16 bit Gray buffer to image
                            BitmapSource profSrc = BitmapSource.Create(profWidth/divX, profHeight, dpi, dpi,
                                                                       PixelFormats.Gray16, null, profDatacp,
                                                                       2*profWidth/divX);
                            // As for profSrc above, Gray16 uses two bytes per pixel, so the stride
                            // is 2*profWidth/divX bytes; for profWidth 1280 and divX 4 that is
                            // 2560/4 = 640 bytes for 320 pixels. Gray16 reads each short as
                            // unsigned.
                            BitmapSource intenSrc = BitmapSource.Create(profWidth/divX, profHeight, dpi, dpi,
                                                                        PixelFormats.Gray16, null, intensDatacp,
                                                                        2*profWidth/divX);
                            BitmapSource lltSrc = BitmapSource.Create(profWidth/divX, profHeight, dpi, dpi,
                                                                      PixelFormats.Gray16, null, lltDatacp,
                                                                      2*profWidth/divX);

                            // Freezing each bitmap lets the UI thread use it although it was
                            // created on this thread.
                            profSrc.Freeze();
                            intenSrc.Freeze();
                            lltSrc.Freeze();
                            profDispImg.Dispatcher.Invoke((Action)(() => { profDispImg.Source = profSrc; }));
                            intenDispImg.Dispatcher.Invoke((Action)(() => { intenDispImg.Source = intenSrc; }));
                            lltDispImg.Dispatcher.Invoke((Action)(() => { lltDispImg.Source = lltSrc; }));

                            liveDispImg.Dispatcher.Invoke((Action)(() => { liveDispImg.Source = null; }));
                        }
                    }
                }

                // Released only after all three images are handed over, so the callback, which
                // writes only while profValid is 0, cannot overwrite the buffers during the copy.
                profValid = 0;
                }
            
        }
    }

    /// <summary>
    /// Shows the start tab content: canvas1 and grid4 visible, the setup grids hidden, and all
    /// sensor images hidden.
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
    /// Fills the sensor information boxes. With a connection each box shows the value returned by
    /// its getter, or Error! on a nonzero return; without one every box shows N.A.
    /// </summary>
    private void sensorInfo_Focus(object sender, RoutedEventArgs e)

    { 
      
      canvas1.Visibility = Visibility.Hidden;
      grid6.Visibility = Visibility.Hidden;
      image1.Visibility = Visibility.Visible;
      hide_images();

            int ret = 100;
            string temp = "";

            int ConnectionState = csDRAVANIA.getConnectionState(SensorId);
            if (ConnectionState == StsConnected)
            {
               
                // temp is reused for the IP, software and hardware versions and part number, each
                // call overwriting it.
                ret = csDRAVANIA.getIp(SensorId, ref temp);
                Console.WriteLine("IP - {0}", temp);
                if (ret != 0) textBox10.Text = "Error!";
                else textBox10.Text = temp;		


                string mac = "";
                ret = csDRAVANIA.getMACAdr(SensorId, ref mac);

                Console.WriteLine(mac + " MAC ID");

                if (ret != 0) textBox9.Text = "Error!";
                else textBox9.Text = mac;
                string serial = "";
                ret = csDRAVANIA.getSerial(SensorId, ref serial);

                Console.WriteLine(serial + " Serial No.");


                if (ret != 0) textBox8.Text = "Error!";
                else textBox8.Text = serial;


                ret = csDRAVANIA.getSwVersion(SensorId, ref temp);

                Console.WriteLine(temp + " Sw version");

                if (ret != 0) textBox11.Text = "Error!";
                else  textBox11.Text = temp;
                ret = csDRAVANIA.getHwVersion(SensorId, ref temp);

                Console.WriteLine(temp + " Hw version");

                if (ret != 0) textBox12.Text = "Error!";
                else textBox12.Text = temp;
                ret = csDRAVANIA.getSensorType(SensorId, ref temp);

                Console.WriteLine(temp + " Part Number");

                if (ret != 0) textBox6.Text = "Error!";
                else textBox6.Text = temp;
            }
            else
            {
              
                textBox6.Text = "N.A";
                textBox8.Text = "N.A";
                textBox9.Text = "N.A";
                textBox10.Text = "N.A";
                textBox11.Text = "N.A";
                textBox12.Text = "N.A";
            }


    }




      /// <summary>
      /// The four show_*_buttonClick handlers make one of the four images visible and disable its
      /// own selector: button13 for live, button10 for profile, button14 for intensity, button15
      /// for llt.
      /// </summary>
      private void show_live_buttonClick(object sender, RoutedEventArgs e)
        {
            liveDispImg.Visibility = Visibility.Visible;
            profDispImg.Visibility = Visibility.Hidden;
            intenDispImg.Visibility = Visibility.Hidden;
            lltDispImg.Visibility = Visibility.Hidden;
            border1.Visibility =  Visibility.Visible;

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
    /// Hides all four images and border1; called at startup and when returning to the start or
    /// sensor information view.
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
    /// Drives outputs 0 and 1 from their check boxes; an indeterminate (null) box leaves its output
    /// unchanged. The connection is not checked here.
    /// </summary>
    private void output_Check(object sender, RoutedEventArgs e)
    {

            int ret;
            if (output0.IsChecked == true) ret = csDRAVANIA.setOutput(SensorId, 0, csDRAVANIA.Constants.IO_HIGH);
            else if (output0.IsChecked == false) ret = csDRAVANIA.setOutput(SensorId, 0, csDRAVANIA.Constants.IO_LOW);

            if (output1.IsChecked == true) ret = csDRAVANIA.setOutput(SensorId, 1, csDRAVANIA.Constants.IO_HIGH);
            else if (output1.IsChecked == false) ret = csDRAVANIA.setOutput(SensorId, 1, csDRAVANIA.Constants.IO_LOW);



    }

    /// <summary>
    /// Marking the event handled rejects the typed text, so only digit-only input reaches the text
    /// box; for example "12" passes and "1a" is rejected.
    /// </summary>
    private void previewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
    {
      e.Handled = !areAllValidNumericChars(e.Text);
      base.OnPreviewTextInput(e);
    }

    /// <summary>
    /// Returns true for an empty string, and otherwise true only if every character is a digit by
    /// char.IsDigit, which also accepts non-ASCII Unicode digits.
    /// </summary>
    private bool areAllValidNumericChars(string str)
    {
      bool allDigits = true;


      int len = str.Length;

      for (int i = 0; i < len; i++)
        {
        char c = str[i];
        allDigits = allDigits & char.IsDigit(c);

        ////////make sure all characters in the existing text and the newly input text is a valid Numeric value.
        //item is invalid if there exists any non numeric item.
        }

      return allDigits;
    }

    /// <summary>
    /// Applies the ROI from textBox1 to textBox4 (width, height, start X, start Y) once parameters
    /// are loaded. Empty boxes become 0 and text that does not parse becomes -1, so it falls into
    /// the range corrections below.
    /// </summary>
    private void setROI_Clicked(object sender, RoutedEventArgs e)
    {
      if (param_loaded == false) return;

      if (textBox1.Text == "") textBox1.Text = "0";
      if (textBox2.Text == "") textBox2.Text = "0";
      if (textBox3.Text == "") textBox3.Text = "0";
      if (textBox4.Text == "") textBox4.Text = "0";
      if (!int.TryParse(textBox1.Text, out inpWidth)) inpWidth = -1; // no int: out of range, set back below
      if (!int.TryParse(textBox2.Text, out inpHeight)) inpHeight = -1;
      if (!int.TryParse(textBox3.Text, out inpStartX)) inpStartX = -1;
      if (!int.TryParse(textBox4.Text, out inpStartY)) inpStartY = -1;

      int ret;

      int ConnectionState = csDRAVANIA.getConnectionState(SensorId);
      if (ConnectionState == StsConnected)
      { 
      ret = csDRAVANIA.getSensorSize(SensorId, ref actsenswidth, ref actsensheight);

       // Each value is corrected on its own: width and height are capped at the actual sensor
       // size, starts outside the sensor reset to 0, and each corrected value is written back to
       // its box.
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

      // Width and start X are rounded down to a multiple of 8: a width of 1003 becomes 1000 and a
      // start X of 13 becomes 8.
      if (inpWidth % 8 != 0)
        {
        inpWidth -= inpWidth%8;
        textBox1.Text = inpWidth.ToString();
        }

      if (inpStartX % 8 != 0)
        {
        inpStartX -= inpStartX%8;
        textBox3.Text = inpStartX.ToString();
        }

      ret = csDRAVANIA.setImager(SensorId, inpStartX, inpStartY, inpWidth, inpHeight, gainEnable, gain);

      // roiSet is raised whatever setImager returned, so later mode switches keep reapplying these
      // values.
      roiSet = true;
        }
      else
        {

        // Without a connection only the 1280 by 1024 default limits are applied, with no rounding
        // to 8, no setImager call and roiSet left unchanged.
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

        if (inpStartY < 0 || inpStartY >=1024) 
            { 
            inpStartY = 0;
            textBox4.Text = inpStartY.ToString();
            }
        }
    }

    /// <summary>
    /// Reads exposure from textBox5 and textBox7 and the double-exposure switch from checkBox2.
    /// Empty boxes become 0 and unparsable text -1; with a connection negatives are raised to 0,
    /// the values are sent with setExposure and expSet is raised. The textBox7 value is sent even
    /// with double exposure off.
    /// </summary>
    private void set_Exposure_Click (object sender, RoutedEventArgs e)
    {
      if (param_loaded == false) return;

      if (textBox5.Text == "") textBox5.Text = "0";
      if (textBox7.Text == "") textBox7.Text = "0";
      if (!int.TryParse(textBox5.Text, out expSmall)) expSmall = -1; // no int: out of range, set back below
      if (!int.TryParse(textBox7.Text, out expLarge)) expLarge = -1;

      int ret;
      if (checkBox2.IsChecked == true)
        {
        enDoubleExpo = 1;
        }
      else
        {
        enDoubleExpo = 0;
        }

      int ConnectionState = csDRAVANIA.getConnectionState(SensorId);
      if (ConnectionState == StsConnected)
      { 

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

      ret = csDRAVANIA.setExposure(SensorId, enDoubleExpo, expSmall, expLarge);

      expSet = true;


        }
    }

    /// <summary>
    /// Switches to live-image acquisition: stops the sensor, loads and sends the live-image
    /// parameters through config_Param_Func(0), which also reapplies the ROI, restores exposure the
    /// same way captureProfile_Click does, clears the old live image and restarts the sensor.
    /// </summary>
    private void captureImage_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        
            int ret;
            int ConnectionState = csDRAVANIA.getConnectionState(SensorId);
            if (ConnectionState != StsConnected)
            
            return;
            ret = csDRAVANIA.stopSensor(SensorId);
            if (ret != 0)
            {
                
            }
            else
            {
                
            }

        button17.Visibility = Visibility.Hidden;
        button11.Visibility = Visibility.Visible;

        config_Param_Func(0);
            if (param_loaded == true)
        {
            button18.IsEnabled = true;
            button1.IsEnabled = true;

            if (expSet == false)
            {
                ret = csDRAVANIA.getExposure(SensorId, ref enDoubleExpo, ref expSmall, ref expLarge);
                if (ret == 0)
                {
                    if (enDoubleExpo == 1) checkBox2.IsChecked = true;
                    else checkBox2.IsChecked = false;
                    textBox5.Text = expSmall.ToString();
                    textBox7.Text = expLarge.ToString();
                    if (checkBox2.IsChecked == false) textBox7.IsEnabled = false;
                    else textBox7.IsEnabled = true;


                }
            }
            else
            {
                ret = csDRAVANIA.setExposure(SensorId, enDoubleExpo, expSmall, expLarge);
            }
        }

            
            liveDispImg.Source = null;



            ret = csDRAVANIA.startSensor(SensorId);
            if (ret != 0)
            {
            
            }
            else
            {
            
            }

        


        // button19 replaces button2 while live acquisition runs, and the live view is selected
        // with its selector button13 disabled.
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
    /// Opens the setup view: shows canvas1, grid5 and grid6, hides all images and disables the four
    /// view selectors; the ROI and exposure buttons stay disabled until parameters are loaded. With
    /// a connection it fills the ROI and exposure controls from the sensor.
    /// </summary>
    private void setup_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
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

        if (checkBox2.IsChecked == true)  textBox7.IsEnabled = true;
        else  textBox7.IsEnabled = false;


        if (param_loaded == false)
        {
            button18.IsEnabled = false;
            button1.IsEnabled = false;
        }


       

        button12.Visibility = Visibility.Visible;
        button22.Visibility = Visibility.Hidden;


        button11.Visibility = Visibility.Visible;
        button17.Visibility = Visibility.Hidden;
        button2.Visibility =  Visibility.Visible;
        button19.Visibility = Visibility.Hidden;


        // border1 starts at the full display area, 376 by 240.
        border1.Height = MaxDispY;
        border1.Width = MaxDispX;




        int ConnectionState = csDRAVANIA.getConnectionState(SensorId);
        if (ConnectionState == StsConnected)
        {
          int ret = csDRAVANIA.getSensorSize(SensorId, ref inpWidth, ref inpHeight);
          if (ret == 0)
          {
            textBox1.Text = inpWidth.ToString();
            textBox2.Text = inpHeight.ToString();
            textBox3.Text = 0.ToString();
            textBox4.Text = 0.ToString();

            // divX and divY restart at 1 and double for as long as the halved size stays above the
            // display limit. Example: width 1280 halves to 640 then 320, giving divX 4; height
            // 1024 halves to 512, 256 and 128, giving divY 8.
            divX = 1;
            divY = 1;

            int temp = inpWidth;
            while (temp > MaxDispX)
            {
              temp = temp/2;
              divX *= 2;
            }
      
            temp = inpHeight;
            while (temp > MaxDispY)
            {
              temp = temp / 2;
              divY *= 2;
            }
            

          }
          else
          {
            // If the sensor size cannot be read, the boxes fall back to 1280 by 1024 and divX and
            // divY keep their previous values.
            textBox1.Text = 1280.ToString();
            textBox2.Text = 1024.ToString();
            textBox3.Text = 0.ToString();
            textBox4.Text = 0.ToString();
          }


          ret = csDRAVANIA.getExposure(SensorId, ref enDoubleExpo, ref expSmall, ref expLarge);
          if (ret == 0)
          {
            if (enDoubleExpo == 1) checkBox2.IsChecked = true;
            else checkBox2.IsChecked = false;
            textBox5.Text = expSmall.ToString();
            textBox7.Text = expLarge.ToString();
            if (checkBox2.IsChecked == false) textBox7.IsEnabled = false;
            else textBox7.IsEnabled = true;


          }



        }

    }

    /// <summary>
    /// Turns the laser on in continuous mode with LASER_DONOTCHANGE as the second setting, and
    /// swaps button12 for button22 only when setLaser returns 0.
    /// </summary>
    private void laser_On_Click (object sender, RoutedEventArgs e)
    {

      int ret = 0;
      int ConnectionState = csDRAVANIA.getConnectionState(SensorId);
      if (ConnectionState == StsConnected)
      {
        ret = csDRAVANIA.setLaser(SensorId, csDRAVANIA.Constants.LASER_CONTINOUS, csDRAVANIA.Constants.LASER_DONOTCHANGE, csDRAVANIA.Constants.LASER_ENABLE, 100);
        if (ret == 0)
          {
          button12.Visibility = Visibility.Hidden;
          button22.Visibility = Visibility.Visible;
          }
      }
    }

    /// <summary>
    /// Same call with LASER_DISABLE; the buttons swap back only on success, so they keep matching
    /// the last laser change the sensor accepted.
    /// </summary>
    private void laser_Off_Click(object sender, RoutedEventArgs e)
    {
      int ret = 0;
      int ConnectionState = csDRAVANIA.getConnectionState(SensorId);
      if (ConnectionState == StsConnected)
      {
        ret = csDRAVANIA.setLaser(SensorId, csDRAVANIA.Constants.LASER_CONTINOUS, csDRAVANIA.Constants.LASER_DONOTCHANGE, csDRAVANIA.Constants.LASER_DISABLE, 100);
        if (ret == 0)
        {
          button12.Visibility = Visibility.Visible;
          button22.Visibility = Visibility.Hidden;
        }
      }
    }


        /// <summary>
        /// textBox7, the second exposure value, is editable only while checkBox2 is checked;
        /// setup_Click and the exposure read-backs apply the same rule.
        /// </summary>
        private void doubleExposureEnabled(object sender, RoutedEventArgs e)
        {
            if (checkBox2.IsChecked == true) textBox7.IsEnabled = true;
            else textBox7.IsEnabled = false;
        }

    }
}
