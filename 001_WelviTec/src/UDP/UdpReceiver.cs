using WelviTec.Events;
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace WelviTec.UDP
{
    /// <summary>
    /// Listens on one port on all local addresses and raises MessageReceived with each datagram
    /// decoded as UTF-8, keeping one BeginReceive outstanding at a time.
    /// </summary>
    public class UdpReceiver
    {
        /// <summary>
        /// Event for listeners to be invoked when a message is received.
        /// </summary>
        public event EventHandler<MessageReceivedEventArgs> MessageReceived;

        bool m_IsClosing;
        object m_IsClosingLock;

        int m_Port;

        UdpClient udp;

        public UdpReceiver(int Port)
        {
            m_Port = Port;

            m_IsClosingLock = new object();

            lock (m_IsClosingLock)
            {
                m_IsClosing = false;
            }
        }

        /// <summary>
        /// Starts to listen for messages on UDP port
        /// </summary>
        public void StartListen()
        {
            IPEndPoint ep = new IPEndPoint(IPAddress.Any, m_Port);
            try
            {
                udp = new UdpClient(ep);
                // The client travels as async state, and each callback arms exactly one new
                // receive, so receives never overlap.
                udp.BeginReceive(new AsyncCallback(ReceiveCallback), udp);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Called by threadpool when a new message is received
        /// </summary>
        private void ReceiveCallback(IAsyncResult result)
        {
            // Retrieve UpdClient from AsyncState 
            udp = result.AsyncState as UdpClient;

            try
            {
                // Get raw bytes from udp client
                IPEndPoint ep = new IPEndPoint(IPAddress.Any, m_Port);
                // EndReceive overwrites ep with the sender's address, which is then discarded.
                byte[] bytes = udp.EndReceive(result, ref ep);

                // Get message as string
                string received = Encoding.UTF8.GetString(bytes);

                // Notify listeners
                OnMessageReceived(new MessageReceivedEventArgs()
                {
                    Message = received
                });

                // If it has not been marked for closure restart receiving asynchronously
                if (!m_IsClosing)
                {
                    // Re-armed only after the handlers return, so a slow MessageReceived handler
                    // delays the next datagram.
                    udp.BeginReceive(new AsyncCallback(ReceiveCallback), udp);
                }
                else
                {
                    // Finally close it
                    udp.Close();
                }
            }
            catch (Exception e)
            {
                // Receiving on a client that Close disposed throws; the flag stops the loop there
                // instead of re-arming.
                if (!m_IsClosing)
                {
                    udp.BeginReceive(new AsyncCallback(ReceiveCallback), udp);
                }
            }
        }

        /// <summary>
        /// Invokes the MessageReceived event.
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnMessageReceived(MessageReceivedEventArgs e)
        {
            MessageReceived?.Invoke(this, e);
        }

        /// <summary>
        /// Mark Server for shutdown and close the UDP client.
        /// </summary>
        public void Close()
        {
            // Lock guard set closing true and close connection on UDP port (if not already closed by receiveCallback
            lock(m_IsClosingLock)
            {
                // Set before closing so the callback that fails on the disposed client does not
                // start another receive.
                m_IsClosing = true;

                // udp is still null if StartListen was never called.
                if (udp != null)
                {
                    udp.Close();
                }
            }
        }
    }
}
