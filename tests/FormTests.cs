/*
 * Runs the same checks against both Form1 types, each case on a fresh test instance with its own
 * peer socket and form. Open shows the form and sets its address; Punch clicks the button and
 * receives the datagram, which fills form_ep, so Send relies on an earlier Punch. WaitForList
 * pumps the form's messages until the list fills, and Dispose cleans up after each case.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
    // Drives each program's Form1 as a user does; the peer is this test's socket on 127.0.0.2:16000.
    public class FormTests : IDisposable
    {
        /// <summary>
        /// Each type becomes one case of every theory, so each test runs twice.
        /// </summary>
        public static TheoryData<Type> Forms = new TheoryData<Type> { typeof(UdpPuncherTest.Form1), typeof(RouterBypasser.Form1) };

        /// <summary>
        /// Bound in the field initializer, so construction throws if this address and port are
        /// already taken.
        /// </summary>
        UdpClient peer = new UdpClient(new IPEndPoint(IPAddress.Parse("127.0.0.2"), 16000));
        /// <summary>
        /// Set by Receive to the sender of the last datagram.
        /// </summary>
        IPEndPoint form_ep;
        Form form;

        public FormTests()
        {
            // A missed datagram then fails with a SocketException after five seconds instead of
            // hanging.
            peer.Client.ReceiveTimeout = 5000;
        }

        public void Dispose()
        {
            // A test may fail before Open or close the form itself, so both cases are skipped.
            if (form != null && !form.IsDisposed)
                form.Close();
            peer.Close();
        }

        void Open(Type type)
        {
            form = (Form)Activator.CreateInstance(type);
            form.Show();
            Find("tb_IP").Text = "127.0.0.2";
        }

        void Punch()
        {
            Click("bt_Punch");
            // Waiting for this datagram proves the click sent it and records the form's endpoint.
            Assert.Equal("Punch!", Receive());
        }

        void Click(string name)
        {
            ((Button)Find(name)).PerformClick();
        }

        Control Find(string name)
        {
            // Single throws unless exactly one top-level control has the name; nested controls
            // aren't searched.
            return form.Controls.Find(name, false).Single();
        }

        object Field(Type type, string name)
        {
            // A missing field name makes GetField return null, so GetValue throws
            // NullReferenceException.
            return type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        string Receive()
        {
            return Encoding.ASCII.GetString(peer.Receive(ref form_ep));
        }

        void Send(params string[] messages)
        {
            foreach (string m in messages)
                peer.Send(Encoding.ASCII.GetBytes(m), m.Length, form_ep);
        }

        string[] WaitForList(int count)
        {
            var list = (ListBox)Find("listBox_Messages");
            var watch = Stopwatch.StartNew();
            // Returns whatever is listed after five seconds, so the caller's Equal reports a short
            // list.
            while (list.Items.Count < count && watch.ElapsedMilliseconds < 5000)
            {
                // The test thread owns the form, so its pending messages run only when pumped
                // here.
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return list.Items.Cast<string>().ToArray();
        }

        [Theory, MemberData(nameof(Forms))]
        public void Punch_sends_from_port_16000_and_locks_the_address(Type type)
        {
            Open(type);
            Punch();
            Assert.Equal(16000, form_ep.Port);
            Assert.False(Find("bt_Punch").Enabled);
            Assert.False(Find("tb_IP").Enabled);
        }

        [Theory, MemberData(nameof(Forms))]
        public void Messages_are_listed_in_order_until_bye(Type type)
        {
            Open(type);
            Punch();
            // "three" follows "bye", so it must not be listed.
            Send("one", "two", "bye", "three");
            Assert.Equal(new[] { "one", "two", "Connection stopped" }, WaitForList(3));
        }

        [Theory, MemberData(nameof(Forms))]
        public void Ping_sends_nothing_before_punch_and_PING_after(Type type)
        {
            Open(type);
            // Clicked before Punch, so a PING! sent here would reach Punch's Receive and fail it.
            Click("bt_Ping");
            Punch();
            Click("bt_Ping");
            Assert.Equal("PING!", Receive());
        }

        [Theory, MemberData(nameof(Forms))]
        public void Messages_after_a_ping_are_listed_intact(Type type)
        {
            Open(type);
            Punch();
            Click("bt_Ping");
            Assert.Equal("PING!", Receive());
            // The second message is longer than PING!, so a leftover or truncated buffer would
            // show.
            Send("hi", "longer than a ping");
            Assert.Equal(new[] { "hi", "longer than a ping" }, WaitForList(2));
        }

        [Theory, MemberData(nameof(Forms))]
        public void Closing_ends_the_receiver_and_closes_the_socket(Type type)
        {
            Open(type);
            Punch();
            // Read before Close; both form types must have private fields with these names.
            var receiver = (Thread)Field(type, "receiver");
            var server = (Socket)Field(type, "server");
            form.Close();
            Assert.True(receiver.Join(5000));
            // Available on a closed socket throws ObjectDisposedException.
            Assert.Throws<ObjectDisposedException>(() => server.Available);
        }
    }
}
