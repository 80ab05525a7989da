/*
 * Models one row of the installation progress list: a title plus a Pending, Done or Failed status,
 * from which an icon path is derived. Changes raise PropertyChanged so bound list items update.
 * Changing Status also announces IconPath, because that property has no field of its own and is
 * computed from Status on every read.
 */
using System;
using System.ComponentModel;

namespace Lormevex.Mananagement.Manager.ConnectionComponent
    {
    class ProgressItem : INotifyPropertyChanged
        {
        private string _title = string.Empty;
        private Statuses _status = Statuses.Pending;

        public string Title
            {
            get
                { return _title; }
            set
                {
                // A null title is rejected with ArgumentNullException, and assigning an equal
                // title raises no event.
                if (value == null)
                    throw new ArgumentNullException("value");
                if (_title == value)
                    return;
                _title = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("Title"));
                }
            }

        /// <summary>
        /// Maps each status to a packed image resource in this assembly; any value outside the
        /// three named statuses gives an empty string.
        /// </summary>
        public string IconPath
            {
            get
                {
                switch (Status)
                    {
                    case Statuses.Pending:
                        return "pack://application:,,,/Lormevex.Mananagement.Manager.ConnectionComponent;component/Images/job_pending.png";
                    case Statuses.Done:
                        return "pack://application:,,,/Lormevex.Mananagement.Manager.ConnectionComponent;component/Images/job_success.png";
                    case Statuses.Failed:
                        return "pack://application:,,,/Lormevex.Mananagement.Manager.ConnectionComponent;component/Images/job_failure.png";
                    default:
                        return string.Empty;
                    }
                }
            }

        public Statuses Status
            {
            get
                { return _status; }
            set
                {
                // Assigning the current status again raises nothing. A real change raises Status
                // and then IconPath, so a binding to the icon picks up the new image.
                if (_status == value)
                    return;
                _status = value;
                if (PropertyChanged != null)
                    {
                    PropertyChanged(this,new PropertyChangedEventArgs("Status"));
                    PropertyChanged(this, new PropertyChangedEventArgs("IconPath"));
                    }
                }
            }

        public event PropertyChangedEventHandler PropertyChanged;

        public enum Statuses
            {
            Pending,
            Done,
            Failed
            }
        }
    }
