/*
 * Accepts TCP clients on one endpoint and wraps each accepted socket in a new T. Start binds,
 * listens and arms an accept loop that reuses one SocketAsyncEventArgs and rearms itself after
 * every completion, whether it succeeded or not. Each connection is added to _connectList and
 * removed again by the disconnect callback it receives in Init. OnConnect gets the connection
 * after receiving has begun. Close clears the list, shuts the listener down and disposes the
 * accept arguments.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using JetBrains.Annotations;

namespace SyriLia.Commun
{
    /// <summary>
    /// 服务器
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <typeparam name="K"></typeparam>
    public class SocketServer<T, K>
        where T : Connect<K>, new()
        where K : MsgPack, new()
    {
        public const int BACKLOG = 500;

        private readonly IPEndPoint _bindToEndPoint;
        private Socket _socket;
        private SocketAsyncEventArgs _acceptAsyncEventArgs;

        private readonly List<T> _connectList;
        public Action<T> OnConnect;

        public SocketServer(IPEndPoint bindToEndPoint)
        {
            _bindToEndPoint = bindToEndPoint;
            _connectList = new List<T>();

            _acceptAsyncEventArgs = new SocketAsyncEventArgs();
            _acceptAsyncEventArgs.Completed += AcceptAsyncCompleted;
        }

        public void Start()
        {
            // A second Start is ignored while the listening socket exists.
            if (_socket != null)
            {
                return;
            }

            if (_acceptAsyncEventArgs is null)
            {
                _acceptAsyncEventArgs = new SocketAsyncEventArgs();
                _acceptAsyncEventArgs.Completed += AcceptAsyncCompleted;
            }

            _socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

            // BACKLOG also serves as the receive timeout, in milliseconds, on the listening
            // socket.
            _socket.ReceiveTimeout = BACKLOG;
            _socket.Bind(_bindToEndPoint);

            _socket.Listen(BACKLOG);

            AcceptAsync();
        }

        public void Close()
        {
            if (_socket is null)
            {
                return;
            }

            _connectList.Clear();
            DisconnectInternal();
            _socket = null;

            _acceptAsyncEventArgs.Completed -= AcceptAsyncCompleted;
            _acceptAsyncEventArgs.Dispose();
            _acceptAsyncEventArgs = null;
        }

        private void AcceptAsync()
        {
            if (_socket is null)
            {
                return;
            }

            var pending = true;
            try
            {
                // On synchronous completion or an exception, the handler is queued on the thread
                // pool, so the loop continues either way.
                pending = _socket.AcceptAsync(_acceptAsyncEventArgs);
            }
            catch
            {
                pending = false;
            }
            finally
            {
                if (!pending)
                {
                    ThreadPool.QueueUserWorkItem(_ => AcceptAsyncCompleted(_socket, _acceptAsyncEventArgs));
                }
            }
        }

        private void AcceptAsyncCompleted(object sender, SocketAsyncEventArgs e)
        {
            // Close nulls the arguments: a completion queued after it ends the loop here. .NET,
            // unlike Mono, ends the process on an exception left to escape this thread-pool callback.
            if (e is null)
            {
                return;
            }

            try
            {
                Socket accepted = null;
                if (e.SocketError == SocketError.Success)
                {
                    accepted = e.AcceptSocket;
                }

                // Cleared so the next AcceptAsync creates a new socket rather than handing back
                // this accepted one.
                e.AcceptSocket = null;

                if (accepted is null)
                {
                    return;
                }

                OnConnect?.Invoke(NewConnect(accepted));
            }
            finally
            {
                // Rearms the accept even when this attempt failed or OnConnect threw.
                AcceptAsync();
            }
        }

        private T NewConnect(Socket socket)
        {
            var connect = new T();
            lock (_connectList)
            {
                _connectList.Add(connect);
            }
            // Init starts receiving before this connection is returned to OnConnect. The callback
            // removes it under the list lock, and the Contains check makes repeated calls leave
            // the list unchanged.
            connect.Init(socket, () =>
            {
                lock (_connectList)
                {
                    if (_connectList.Contains(connect))
                    {
                        _connectList.Remove(connect);
                    }
                }
            });
            return connect;
        }

        private void DisconnectInternal()
        {
            var socket = _socket;
            var disconnectAsyncEventArgs = new SocketAsyncEventArgs();
            disconnectAsyncEventArgs.Completed += DisconnectAsyncCompleted;


            var pending = true;

            try
            {
                // If Shutdown or DisconnectAsync throws, the completion handler is still queued,
                // so the socket gets closed.
                socket.Shutdown(SocketShutdown.Both);
                pending = socket.DisconnectAsync(disconnectAsyncEventArgs);
            }
            catch
            {
                ThreadPool.QueueUserWorkItem(_ => DisconnectAsyncCompleted(socket, disconnectAsyncEventArgs));
                return;
            }

            if (!pending)
            {
                ThreadPool.QueueUserWorkItem(_ => DisconnectAsyncCompleted(socket, disconnectAsyncEventArgs));
            }
        }

        private void DisconnectAsyncCompleted(object sender, SocketAsyncEventArgs e)
        {
            try
            {
                ((Socket)sender).Close();
            }
            finally
            {
                // The one-off disconnect arguments are unhooked and disposed after the close,
                // whether or not Close threw.
                e.Completed -= DisconnectAsyncCompleted;
                e.Dispose();
            }
        }
    }
}
