/*
 * A Windows Forms window that, four times a second, empties the shared packet queue and shows the
 * global packet count with the header fields of the newest packet.
 */
using System;
using System.Windows.Forms;

namespace CSharp_UI
{
    /// <summary>
    /// Shows the 3D packets that MainWindow puts into GlobalVariables.PacketQueue.
    /// </summary>
    public class Form1 : Form
    {
        private Label label1 = new Label();
        private Timer timer1 = new Timer();

        public Form1()
        {
            Text = "3D Packets";
            label1.Dock = DockStyle.Fill;
            Controls.Add(label1);
            // 250 ms gives four ticks a second; a Forms timer ticks on the UI thread, so the label
            // can be set directly.
            timer1.Interval = 250;
            timer1.Tick += timer1_Tick;
            timer1.Start();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                timer1.Dispose();   // stops it: no tick after the form is gone
            }
            base.Dispose(disposing);
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            csSR_PacketSend latest = null;
            // Drains every queued packet under the queue's own lock and keeps only the last, so
            // the queue cannot grow between ticks.
            lock (GlobalVariables.PacketQueue)
            {
                while (GlobalVariables.PacketQueue.Count > 0)
                {
                    latest = GlobalVariables.PacketQueue.Dequeue();
                }
            }
            // An empty queue leaves the label showing what it showed before.
            if (latest != null)
            {
                label1.Text = "Packets: " + GlobalVariables.count + Environment.NewLine +
                    "Sensor: " + latest.sensorId + "  Data type: " + latest.dattyp + "  Start X: " + latest.startX +
                    "  Width: " + latest.width + "  Height: " + latest.height;
            }
        }
    }
}
