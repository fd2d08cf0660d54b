/*
 * Keeps a WebSocket client to a local host connected and forwards its traffic through two events.
 * CreateWebSocketService builds the socket, connects, then loops forever checking the connection
 * every ten seconds, so it blocks its thread. Send must therefore be called from another thread,
 * and only after the socket exists. When reconnecting fails outright, the socket is closed and
 * rebuilt; InitWebSocket reattaches the handlers, so OnMessageReceived and OnOpened subscribers
 * keep receiving across rebuilds.
 */
using System;
using System.Threading;
using System.Windows;
using WebSocketSharp;

namespace ElraTor
{
    class WebSocketService
    {
        private WebSocket ws;

        public void CreateWebSocketService()
        {
            InitWebSocket();
            // This first Connect sits outside the try, so an exception here escapes the method.
            ws.Connect();
            while (true)
            {
                try
                {
                    if (!ws.IsAlive)
                    {
                        ws.Connect();
                    }
                }
                catch (Exception ex)
                {
                    string message = ex.Message;
                    // This message is logged briefly and, because it differs from the next check,
                    // also falls to the else branch and is logged in full.
                    if (message.Equals("The current state of the connection is not Open."))
                    {
                        AcLogger.getInstance().OutputLogStrA("Failed to connect to remote host");
                    }
                    if (message.Equals("A series of reconnecting has failed."))
                    {
                        ws.Close();
                        InitWebSocket();
                    }
                    else
                    {
                        AcLogger.getInstance().OutputLogStrA(ex.ToString());
                    }
                }
                Thread.Sleep(10000);
            }
        }

        private void InitWebSocket()
        {
            string url = GetHostUrl();

            ws = new WebSocket(url);
            AcLogger.getInstance().OutputLogStrA("creat websockt client, remote host: " + url);

            ws.OnMessage += (sender, e) =>
            {
                OnMessage(e.Data);
            };

            ws.OnOpen += (sender, e) =>
            {
                AcLogger.getInstance().OutputLogStrA("[OnOpen]");
                OnOpened?.Invoke();
            };
            ws.OnError += (sender, e) =>
            {
                AcLogger.getInstance().OutputLogStrA("[OnError] " + e.Message);
            };
            ws.OnClose += (sender, e) =>
            {
                AcLogger.getInstance().OutputLogStrA("[OnClose]");
            };
        }

        //get localhost and port from registry table
        private string GetHostUrl()
        {
            string wsPort = Registry.GetStringValue(@"Software\Wow6432Node\BRIVERIA\ArmouryDevice", "HTTPPort");
            if (wsPort == "")
            {
                //if launchpad does not create WebSocket, launcher uses by default 1042
                wsPort = "1042";
            }
            return "ws://127.0.0.1:" + wsPort + "/?role=trayIcon";
        }

        public event Action<string> OnMessageReceived;
        public event Action OnOpened;

        private void OnMessage(string msg)
        {
            OnMessageReceived?.Invoke(msg);
        }

        public void Send(string msg)
        {
            ws.Send(msg);
        }
    }
}
