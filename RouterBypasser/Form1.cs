/*
 * Sends a UDP datagram from a socket bound to this host's address on port 16000 to the address in
 * the text box, also port 16000, then receives on that same socket in a background thread. Connect
 * must run first: it creates the shared socket and target endpoint that Ping reuses. The receive
 * loop adds each incoming ASCII message to the list box until a datagram reading "bye" arrives.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace RouterBypasser
{
    public partial class Form1 : Form
    {
        byte[] data;
        IPEndPoint ipepReceiver;
        IPEndPoint ipepSender;
        Socket server;
        string message;
        string HostIP;
        Thread receiver;

        public Form1()
        {
            InitializeComponent();
        }

        private void bt_Punch_Click(object sender, EventArgs e)
        {
            ipepReceiver = new IPEndPoint(IPAddress.Parse(tb_IP.Text), 16000);
            string host = Dns.GetHostName();
            IPHostEntry ipEntry = Dns.GetHostByName(host);
            // HostIP ends up as the last address in the list; with two local addresses, the second
            // is used.
            foreach (IPAddress ip in ipEntry.AddressList)
            {
                HostIP = ip.ToString();
            }
            ipepSender = new IPEndPoint(IPAddress.Parse(HostIP), 16000);
            server = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            message = "Punch!";
            data = Encoding.ASCII.GetBytes(message);
            // Binding before sending fixes the source port at 16000, so replies sent back to that
            // port reach this socket.
            server.Bind(ipepSender);
            server.SendTo(data, data.Length, SocketFlags.None, ipepReceiver);
            receiver = new Thread(new ThreadStart(this.ReceiveData));
            receiver.Start();
            bt_Punch.Enabled = false;
            tb_IP.Enabled = false;
        }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The receiver thread is only set by Connect, which also creates the socket, so the
            // socket exists here.
            if (receiver != null)
            {
                receiver.Abort();
                server.Shutdown(SocketShutdown.Both);
                server.Close();
            }
        }

        private void bt_Ping_Click(object sender, EventArgs e)
        {
            // Before Connect there is no socket or target, so Ping does nothing.
            if (server == null)
            {
                return;
            }
            message = "PING!";
            data = Encoding.ASCII.GetBytes(message);
            server.SendTo(data, data.Length, SocketFlags.None, ipepReceiver);
        }

        void ReceiveData()
        {
            while (true)
            {
                try
                {
                    byte[] data = new byte[1024];
                    // Blocks until a datagram arrives and reads at most 1024 bytes of it.
                    int recv = server.Receive(data);
                    try
                    {
                        string m = Encoding.ASCII.GetString(data, 0, recv);
                        if (m == "bye")
                        {
                            break;
                        }
                        else
                        {
                            listBox_Messages.Items.Add(m);
                        }
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                    }
                }
                catch (SocketException)
                {
                }
            }
            listBox_Messages.Items.Add("Connection stopped");
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            // Lets ReceiveData add list box items from its background thread without the
            // cross-thread check.
            Control.CheckForIllegalCrossThreadCalls = false;
        }
    }
}
