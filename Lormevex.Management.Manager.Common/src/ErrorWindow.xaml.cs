namespace Lormevex.Management.Manager.Common
{
    using System;
    using System.Windows;
    using Lormevex.Core;

    /// <summary>
    /// Interaction logic for ErrorWindow.xaml
    /// </summary>
    internal partial class ErrorWindow : IErrorWindow
    {
        #region Private fields

        private readonly Exception _exception;
        private readonly Domain _domain;
        private readonly ErrorTypes _errorType;

        #endregion

        #region Public properties

        /// <summary>
        /// Gets the path to the current error indcating image.
        /// </summary>
        public string LogoImageSource { get; private set; }

        /// <summary>
        /// Gets or sets the message the window shows.
        /// </summary>
        public string ErrorMessage
        {
            get { return tErrorMessage.Text; }
            set { tErrorMessage.Text = value; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ErrorWindow"/> class.
        /// </summary>
        /// <param name="e">An <see cref="Exception"/> to report.</param>
        /// <param name="domain">A <see cref="Domain"/> in which the exception happened.</param>
        /// <param name="errorType">An <see cref="ErrorTypes"/> of current exception.</param>
        public ErrorWindow(Exception e, Domain domain, ErrorTypes errorType)
        {
            // DataContext is set before InitializeComponent so the LogoImageSource binding
            // resolves on load.
            DataContext = this;
            LogoImageSource = errorType == ErrorTypes.Critical
                ? "pack://application:,,,/Lormevex.Management.Manager.Common;component/Images/error.png"
                : "pack://application:,,,/Lormevex.Management.Manager.Common;component/Images/warning.png";

            InitializeComponent();

            _exception = e;
            _domain = domain;
            _errorType = errorType;
            // A null exception would fail here with a NullReferenceException; the report builder
            // also rejects null.
            ErrorMessage = e.Message;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Shows the window modally over the owner; true when it was closed with a result of true.
        /// </summary>
        public bool ShowDialogWindow(Window owner)
        {
            Owner = owner;
            return ShowDialog() == true;
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Copies an error report to the clipboard.
        /// </summary>
        private void CopyToClipboard(object sender, RoutedEventArgs e)
        {
            // The report is rebuilt on every click, so createdOn reflects the copy time rather
            // than the time of the error.
            Clipboard.SetText(ErrorReportBuilder.Build(_exception, _domain, _errorType));
        }

        /// <summary>
        /// Closes an error window.
        /// </summary>
        private void Close(object sender, RoutedEventArgs e)
        {
            // The button is IsCancel, so the window closes either way; only a critical error then
            // ends the process, with exit code 0.
            if (_errorType == ErrorTypes.Critical) // critical error should exit application
                Environment.Exit(0);
        }

        /// <summary>
        /// Sends an error report to the developer.
        /// </summary>
        private void SendReport(object sender, RoutedEventArgs e)
        {
            var from = new System.Net.Mail.MailAddress("bug.reports@mail.example", "LoBDb.NET Manager User");
            var to = new System.Net.Mail.MailAddress("bug.reports@mail.example", "Support Team");
            // Any non-critical type, including FileAccess, is given the database error subject.
            var subj = _errorType == ErrorTypes.Critical ? "Critical error" : "Db access error";
            var body = ErrorReportBuilder.Build(_exception, _domain, _errorType);

            var smtp = new System.Net.Mail.SmtpClient
            {
                Host = "smtp.gmail.com",
                Port = 587,
                EnableSsl = true,
                DeliveryMethod = System.Net.Mail.SmtpDeliveryMethod.Network,
                UseDefaultCredentials = false,
                // The mail password is not shipped with the program; it is read from this setting.
                Credentials = new System.Net.NetworkCredential(from.Address, Environment.GetEnvironmentVariable("LORMEVEX_SMTP_PASSWORD"))
            };
            using (var message = new System.Net.Mail.MailMessage(from, to) { Subject = subj, Body = body })
            {
                try
                {
                    // Only SMTP failures are caught; other exceptions from Send propagate out of
                    // the click handler.
                    smtp.Send(message);
                    MessageBox.Show("Error report was sent successfully", "Sending a report", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                catch (System.Net.Mail.SmtpException ex)
                {
                    MessageBox.Show(ex.Message, "Error sending a report", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        #endregion
    }
}
