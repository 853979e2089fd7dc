/*
 * Base for commands queued on a ScannerControlTask: each one carries a fixed name and a reference
 * to the task that runs it, and subclasses supply the work by overriding Execute.
 */
using System;
using System.Security.Principal;
using System.ServiceModel;
using System.IO.Pipes;
using System.Windows;
using DLPController;
using DLPCommon;
using DLPController.Common;
using DLPController.Common.Scanning;

using System.Management;
using System.DirectoryServices;




namespace DLPConsoleWPF.Core.Scanning
{
    public class ScannerControlCommand
    {
        private readonly string _name;

        protected ScannerControlTask _controller;

        protected ScannerControlCommand(string name)
        {
            _name = name;
        }

        public string Name
        {
            get { return _name; }
        }

        public ScannerControlTask Controller
        {
            get { return _controller; }
            set { _controller = value; }
        }

        /// <summary>
        /// Calling Execute on a type that does not override it throws NotImplementedException.
        /// </summary>
        public virtual void Execute()
        {
            throw new NotImplementedException("This method must be implemented in subclasses");
        }
    }
}
