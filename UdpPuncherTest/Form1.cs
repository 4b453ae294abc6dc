/*
 * A Windows Forms test window sends a UDP datagram from local port 16000 to port 16000 at the
 * address typed by the user. It then keeps listening on that same socket on a background thread.
 * Punch binds the socket, sends, and starts the receive loop. Ping reuses the bound socket and the
 * stored endpoint to send again, and closing the form stops the thread and the socket. Received
 * text is added to the list box from the worker thread.
 */
using System;
using System.Windows.Forms;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace UdpPuncherTest
{
    public partial class Form1 : Form
    {
        #region Form code

        public Form1()
        {
            InitializeComponent();
        }

        private void bt_Punch_Click(object sender, EventArgs e)
        {
            ipepReceiver = new IPEndPoint(IPAddress.Parse(tb_IP.Text), 16000);

            // Get the local host IP address
            String strHostName = Dns.GetHostName();
            IPHostEntry ipEntry = Dns.GetHostByName(strHostName);
            IPAddress[] addr = ipEntry.AddressList;
            // Each pass overwrites HostIP, so the last address in the list is the one used.
            foreach (IPAddress ipa in addr)
                this.HostIP = ipa.ToString();

            ipepSender = new IPEndPoint(IPAddress.Parse(HostIP), 16000);
            server = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            message = "Punch!";
            data = System.Text.Encoding.ASCII.GetBytes(message);

            // Binding before sending fixes the source port at 16000. ReceiveData later reads
            // replies from this same socket.
            server.Bind(ipepSender);
            server.SendTo(data, data.Length, SocketFlags.None, ipepReceiver);

            receiver = new Thread(new ThreadStart(this.ReceiveData));
            receiver.Start();

            // Disabling Punch keeps a second click from binding port 16000 again and starting
            // another receive thread.
            bt_Punch.Enabled = false;
            tb_IP.Enabled = false;
        }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (receiver != null)
                receiver.Abort();
            if (server == null)
                return;
            server.Shutdown(SocketShutdown.Both);
            server.Close();
        }

        private void bt_Ping_Click(object sender, EventArgs e)
        {
            // Both fields are set only in bt_Punch_Click, so Ping does nothing until Punch has
            // run.
            if (server == null || ipepReceiver == null)
                return;
            message = "PING!";
            data = System.Text.Encoding.ASCII.GetBytes(message);
            server.SendTo(data, data.Length, SocketFlags.None, ipepReceiver);
        }

        /// <summary>
        /// The loop blocks in Receive on the shared socket and shows each datagram as ASCII text.
        /// Socket errors are swallowed and the loop goes on; only a datagram that is exactly "bye"
        /// ends it.
        /// </summary>
        private void ReceiveData()
        {
            while (true)
            {
                try
                {
                    // Each call reads at most 1024 bytes of one datagram into a fresh local
                    // buffer, separate from the data field.
                    byte[] data = new byte[1024];
                    int recv = server.Receive(data);

                    try
                    {
                        string stringData = System.Text.Encoding.ASCII.GetString(data, 0, recv);

                        // If I receive a bye, close the communication.
                        if(stringData != "bye")
                            listBox_Messages.Items.Add(stringData);
                        else
                            break;
                    }
                    catch (ArgumentOutOfRangeException)
                    {

                    }
                }
                catch (SocketException)
                {

                }
            }

            // This is reached only after a "bye" message.
            listBox_Messages.Items.Add("Connection stopped");
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            // Needed because of cross-threading
            Control.CheckForIllegalCrossThreadCalls = false;
        }

        #endregion

        #region Protected Members

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.bt_Punch = new System.Windows.Forms.Button();
            this.bt_Ping = new System.Windows.Forms.Button();
            this.tb_IP = new System.Windows.Forms.TextBox();
            this.listBox_Messages = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // bt_Punch
            // 
            this.bt_Punch.Location = new System.Drawing.Point(124, 12);
            this.bt_Punch.Name = "bt_Punch";
            this.bt_Punch.Size = new System.Drawing.Size(75, 23);
            this.bt_Punch.TabIndex = 0;
            this.bt_Punch.Text = "Punch!";
            this.bt_Punch.UseVisualStyleBackColor = true;
            this.bt_Punch.Click += new System.EventHandler(this.bt_Punch_Click);
            // 
            // bt_Ping
            // 
            this.bt_Ping.Location = new System.Drawing.Point(205, 12);
            this.bt_Ping.Name = "bt_Ping";
            this.bt_Ping.Size = new System.Drawing.Size(75, 23);
            this.bt_Ping.TabIndex = 1;
            this.bt_Ping.Text = "Ping";
            this.bt_Ping.UseVisualStyleBackColor = true;
            this.bt_Ping.Click += new System.EventHandler(this.bt_Ping_Click);
            // 
            // tb_IP
            // 
            this.tb_IP.Location = new System.Drawing.Point(12, 14);
            this.tb_IP.Name = "tb_IP";
            this.tb_IP.Size = new System.Drawing.Size(106, 20);
            this.tb_IP.TabIndex = 3;
            this.tb_IP.Text = "127.0.0.1";
            // 
            // listBox_Messages
            // 
            this.listBox_Messages.FormattingEnabled = true;
            this.listBox_Messages.Location = new System.Drawing.Point(12, 41);
            this.listBox_Messages.Name = "listBox_Messages";
            this.listBox_Messages.Size = new System.Drawing.Size(268, 212);
            this.listBox_Messages.TabIndex = 4;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(292, 266);
            this.Controls.Add(this.listBox_Messages);
            this.Controls.Add(this.tb_IP);
            this.Controls.Add(this.bt_Ping);
            this.Controls.Add(this.bt_Punch);
            this.Name = "Form1";
            this.Text = " UDP Hole Puncher (test)";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        #region Form members

        private System.Windows.Forms.Button bt_Punch;
        private System.Windows.Forms.Button bt_Ping;
        private System.Windows.Forms.TextBox tb_IP;
        private System.Windows.Forms.ListBox listBox_Messages;

        private System.ComponentModel.IContainer components = null;

        #endregion
        #region UDP members

        /// <summary>
        /// The send methods overwrite data and message on every send.
        /// </summary>
        private byte[] data;
        private IPEndPoint ipepReceiver;
        private IPEndPoint ipepSender;
        /// <summary>
        /// The UI thread sends on this socket while the receiver thread reads from it.
        /// </summary>
        private Socket server;

        private string message;
        private string HostIP;
        private Thread receiver;

        #endregion
    }
}
