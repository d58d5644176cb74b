// Stand-in for the PC/SC smart-card library, used on machines without a smart-card reader.
using PCSC.Exceptions;
using PCSC.Virtual;
using System;
using System.Threading;

namespace PCSC.Monitoring
{
    public delegate void CardInsertedEvent(object sender, CardStatusEventArgs e);
    public delegate void CardRemovedEvent(object sender, CardStatusEventArgs e);
    public delegate void StatusChangeEvent(object sender, StatusChangeEventArgs e);
    public delegate void MonitorExceptionEvent(object sender, PCSCException exception);

    public class CardStatusEventArgs : EventArgs
    {
        public CardStatusEventArgs(string readerName) => ReaderName = readerName;

        public string ReaderName { get; }
    }

    public class StatusChangeEventArgs : EventArgs
    {
        public StatusChangeEventArgs(string readerName) => ReaderName = readerName;

        public string ReaderName { get; }
    }

    public interface ISCardMonitor : IDisposable
    {
        event CardInsertedEvent CardInserted;
        event CardRemovedEvent CardRemoved;
        event StatusChangeEvent StatusChanged;
        event MonitorExceptionEvent MonitorException;
        void Start(string readerName);
        void Cancel();
    }

    public class MonitorFactory
    {
        public static MonitorFactory Instance { get; } = new MonitorFactory();

        /// <summary>
        /// The scope argument is ignored in this stub, whereas the library establishes the
        /// monitor's PC/SC context with it.
        /// </summary>
        public ISCardMonitor Create(SCardScope scope) => new VirtualMonitor();

        private sealed class VirtualMonitor : ISCardMonitor
        {
            private CancellationTokenSource _cts;
            private Thread _thread;

            public event CardInsertedEvent CardInserted;
            public event CardRemovedEvent CardRemoved;
            public event StatusChangeEvent StatusChanged;
            public event MonitorExceptionEvent MonitorException;

            public void Start(string readerName)
            {
                Cancel();
                var cts = _cts = new CancellationTokenSource();
                _thread = new Thread(() => Poll(readerName, cts.Token)) { IsBackground = true, Name = "PCSC monitor" };
                _thread.Start();
            }

            /// <summary>
            /// Changes are found by reading the virtual card's settings file every 250 ms rather
            /// than by the PC/SC status-change wait the library uses; the first read only records
            /// the state.
            /// </summary>
            private void Poll(string readerName, CancellationToken token)
            {
                bool? wasPresent = null;
                while (!token.IsCancellationRequested)
                {
                    bool present;
                    try
                    {
                        var settings = VirtualCard.LoadSettings();
                        if (!settings.ReaderPresent || readerName != VirtualCard.ReaderName)
                            throw new NoReadersAvailableException();
                        present = settings.CardPresent;
                    }
                    catch (Exception ex)
                    {
                        MonitorException?.Invoke(this, ex as PCSCException ?? new PCSCException(ex.Message, ex));
                        return;
                    }
                    if (wasPresent.HasValue && wasPresent != present)
                    {
                        StatusChanged?.Invoke(this, new StatusChangeEventArgs(readerName));
                        if (present) CardInserted?.Invoke(this, new CardStatusEventArgs(readerName));
                        else CardRemoved?.Invoke(this, new CardStatusEventArgs(readerName));
                    }
                    wasPresent = present;
                    token.WaitHandle.WaitOne(250);
                }
            }

            /// <summary>Stops polling; once it returns, no more events are raised.</summary>
            public void Cancel()
            {
                _cts?.Cancel();
                if (_thread != null && _thread != Thread.CurrentThread) _thread.Join();
            }


            public void Dispose() => Cancel();
        }
    }
}
