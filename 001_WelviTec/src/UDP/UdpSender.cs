using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace WelviTec.UDP
{
    /// <summary>
    /// Queues strings and sends each as one UTF-8 datagram to a fixed endpoint from the polling
    /// loop in Run.
    /// </summary>
    public class UdpSender
    {
        List<string> m_Messages;

        bool m_IsRunning;

        // Lock objects used to make Sender thread-safe
        object m_MessageLock;
        object m_UdpLock;

        IPEndPoint m_Ip;

        UdpClient m_Udp;

        public UdpSender(IPEndPoint Ip)
        {
            // Set Ip to send 
            m_Ip = Ip;

            // Init lock objects
            m_MessageLock = new object();
            m_UdpLock = new object();

            // Initialize lock objects and udp client
            lock (m_MessageLock)
            {
                m_Messages = new List<string>();
            }
            lock (m_UdpLock)
            {
                m_Udp = new UdpClient();
            }
        }

        /// <summary>
        /// Keep sending messages in buffer until closed
        /// </summary>
        public void Run()
        {
            // Run blocks its calling thread until Close sets this flag to false.
            m_IsRunning = true;

            while (m_IsRunning)
            {
                byte[] bytes = null;

                // Lock guard checks if there is messages to send
                if (m_Messages.Count > 0)
                {
                    // At most one message per pass, oldest first; with the 50 ms sleep that caps
                    // output at about 20 messages per second.
                    lock (m_MessageLock)
                    {
                        // Get oldest message and convert to raw bytes
                        bytes = Encoding.UTF8.GetBytes(m_Messages[0]);

                        // Remove the message from the buffer
                        m_Messages.RemoveAt(0);
                    }
                }

                // if message exists
                if (bytes != null)
                {
                    // Connect udpClient to server endpoint and send message
                    try
                    {
                        // Shares m_UdpLock with Close so the client is not closed between Connect
                        // and Send.
                        lock (m_UdpLock)
                        {
                            // Connect on UDP only fixes the default remote endpoint, which Send
                            // without an endpoint argument needs.
                            m_Udp.Connect(m_Ip);
                            m_Udp.Send(bytes, bytes.Length);
                        }
                    }
                    catch (Exception e)
                    {
                        throw e;
                    }
                }

                // sleep for a while
                System.Threading.Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Add a message to the sender
        /// </summary>
        /// <param name="message">Message to add</param>
        public void AddMessage(string message)
        {
            // lock guard adds message to buffer
            lock (m_MessageLock)
            {
                m_Messages.Add(message);
            }
        }

        /// <summary>
        /// Mark Server for shutdown and close the UDP client.
        /// </summary>
        public void Close()
        {
            // Lock guard to mark the server  for shutdown and close the connection to the UDP port
            lock (m_UdpLock)
            {
                try
                {
                    m_Udp.Close();
                }
                catch (System.NotFiniteNumberException ex)
                {
                    throw ex;
                }
                catch (Exception e)
                {
                    throw e;
                }
                finally
                {
                    // Cleared in finally so Run's loop ends even when Close throws.
                    m_IsRunning = false;
                }
            }
        }

    }

}
