/*
 * Receives command messages from an observed listener, queues them, and runs them one at a time on
 * the UI thread against the shared process context. OnNext stores each raw message under a lock
 * and posts work to the UI synchronization context. Each posted callback takes the oldest queued
 * message and hands it to ExecuteCommand. ExecuteCommand parses the message as a JSON command,
 * applies it only while the context is in count-run state, and sends a confirmation back through
 * the listener.
 */
using System;
using System.Text;
using System.IO;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;

namespace NewAppFG2.RemoteController
{
    class CountRunRemoteController : IObserver<CommandListener>, IDisposable
    {
        /// <summary>
        /// Makes parsing and applying one command finish before another starts, even if
        /// ExecuteCommand is entered from more than one thread.
        /// </summary>
        private object commandLock = new object();
        private ProcessContext _context;
        /// <summary>
        /// Replaced on every OnNext call with the most recently notifying listener, and used to
        /// send confirmations.
        /// </summary>
        private UDPCommandListener _commandListener;
        /// <summary>
        /// First-in first-out queue of raw message strings, shared between the notifying thread and
        /// the UI-thread callbacks and guarded by locking on the list itself.
        /// </summary>
        private List<string> _receivedMessages = new List<string>();

        public void OnCompleted()
        {
        }

        public void OnError(Exception error)
        {
            // Rethrows the reported error on the thread that called OnError instead of handling it
            // here.
            throw error;
        }

        /// <summary>
        /// Called once per received message. LastReceivedMessage is copied into the queue now
        /// because the listener may overwrite it before the UI callback runs.
        /// </summary>
        public void OnNext(CommandListener value)
        {
            _commandListener = value as UDPCommandListener;
            lock (_receivedMessages)
            {
                _receivedMessages.Add(value.LastReceivedMessage);
            }
            
            // Each Post pairs with exactly one Add above, and only these callbacks remove entries,
            // so a callback always finds at least one message queued.
            _context.UIContext.Post(o =>
            {
                string currentCommandString;
                // Dequeue current command string
                lock (_receivedMessages) 
                {
                    currentCommandString = _receivedMessages[0];
                    // Remove deletes the first equal string, which is the element just read from
                    // index 0, so repeated identical messages are still taken one at a time.
                    _receivedMessages.Remove(currentCommandString);
                }
                
                ExecuteCommand(currentCommandString);    

            }, null);
        }

        /// <summary>
        /// Command names with no matching case are ignored and not confirmed. Any exception from
        /// parsing or execution is caught at the end and swallowed, so that command is dropped with
        /// no confirmation sent.
        /// </summary>
        private void ExecuteCommand(string strCommand)
        {
            DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(RemoteCommand));
            RemoteCommand command;
            try
            {
                lock (commandLock)
                {
                    // The string is encoded as ASCII for the serializer, so non-ASCII characters
                    // become question marks before parsing.
                    var stream = new MemoryStream(Encoding.ASCII.GetBytes(strCommand));
                    command = (RemoteCommand)ser.ReadObject(stream);
                    switch (command.command)
                    {
                        #region Play
                        case "play":
                            // Every case acts only while the context is in count-run state; in any
                            // other state the command is ignored and not confirmed.
                            if (_context.State == ProcessContext.ProcessState.CountRun)
                            {
                                _context.RunCountOperation();
                                // After the count, the processed view's image is stored as the
                                // automatic image, or cleared when there is no processed view, so
                                // an image from an earlier run is not kept.
                                if (_context.PlateOperation.processedView != null)
                                {
                                    _context.PlateOperation.AutoProcessedImage = _context.PlateOperation.processedView.GetViewImage(true);
                                }
                                else 
                                {
                                    _context.PlateOperation.AutoProcessedImage = null;
                                }

                                // The confirmation sends the command back as the JSON text built
                                // by RemoteCommand.ToString.
                                _commandListener.ConfirmExecution(command.ToString());
                            }
                        break;
                        #endregion

                        #region Save
                        case "save":
                            if (_context.State == ProcessContext.ProcessState.CountRun)
                            {
                                _context.SaveCountRun();
                                _commandListener.ConfirmExecution(command.ToString());
                            }      
                        break;
                        #endregion

                        #region Plate Id
                        case "plate_id":
                            if (_context.State == ProcessContext.ProcessState.CountRun)
                            {
                                _context.MethodContext.PlateId = command.value;
                                _commandListener.ConfirmExecution(command.ToString());
                            }
                        break;
                        #endregion

                        #region Method
                        case "method":
                            if(_context.State == ProcessContext.ProcessState.CountRun)
                            {
                                // The loop does not stop at the first match, so if several methods
                                // share the name the last one wins. The confirmation is sent even
                                // when no name matches.
                                foreach(FlashGrow20.Data.Method m in _context.MethodContext.ExistingCountSettings)
                                {
                                    if(command.value == m.name)
                                    {
                                        _context.MethodContext.SetCurrentMethodById(m.Id);
                                    }
                                }
                                _commandListener.ConfirmExecution(command.ToString());
                            }
                        break;
                        #endregion

                        #region Results Group
                        case "results_group":
                            if(_context.State == ProcessContext.ProcessState.CountRun)
                            {
                                // Matching works as for methods: the last matching group wins, and
                                // the confirmation is sent whether or not any group matched.
                                foreach(FlashGrow20.Data.ResultsGroup g in _context.MethodContext.ExistingResultGroups)
                                {
                                    if(command.value == g.name)
                                    {
                                        _context.MethodContext.CurrentResultGroupId = (int)g.id;
                                    }
                                }
                                _commandListener.ConfirmExecution(command.ToString());
                            }
                        break;
                        #endregion

                        #region Comments
                        case "comments":
                            if (_context.State == ProcessContext.ProcessState.CountRun)
                            {
                                _context.MethodContext.Comments = command.value;
                                _commandListener.ConfirmExecution(command.ToString());
                            }
                        break;
                        #endregion

                        #region Inoculation Mode
                        case "inoculation_mode":
                            if (_context.State == ProcessContext.ProcessState.CountRun)
                            {
                                // Unlike the method and group cases, the confirmation is sent
                                // inside the loop, once per matching mode. No name match means no
                                // confirmation, and repeated names mean more than one.
                                foreach (FlashGrow20.Data.SpiralMode m in _context.MethodContext.ExistingSpiralMode)
                                {
                                    if(m.name.CompareTo(command.value) == 0)
                                    {
                                        _context.MethodContext.CurrentInoculationMode = (int) m.id;
                                        _commandListener.ConfirmExecution(command.ToString());
                                    }
                                }
                            }
                        break;
                        #endregion
                    }
                }
            } catch(Exception) 
            {

            }
        }

        /// <summary>
        /// Because the parameterless constructor is private, instances can only be created through
        /// the public constructor, which supplies the context.
        /// </summary>
        private CountRunRemoteController() { }

        public CountRunRemoteController(ProcessContext Context) : this()
        {
            _context = Context;
        }
        public void Dispose()
        {
        }
    }
}
