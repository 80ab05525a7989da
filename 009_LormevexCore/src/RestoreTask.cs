namespace Lormevex.Core
{
    using System;

    /// <summary>
    ///   Represents the restore task.
    /// </summary>
    public class RestoreTask : TaskBase
    {
        /// <summary>
        ///   The backup file name.
        /// </summary>
        private string _fileName = BackupTask.DefaultFileName;

        /// <summary>
        ///   Initializes a new instance of the <see cref = "RestoreTask" /> class.
        /// </summary>
        /// <param name = "domain">The domain.</param>
        /// <exception cref="System.ArgumentNullException">domain</exception>
        public RestoreTask(Domain domain)
        {
            if (domain == null) throw new ArgumentNullException("domain");

            this.Domain = domain;
        }

        /// <summary>
        ///   Gets the domain.
        /// </summary>
        public Domain Domain { get; private set; }

        /// <summary>
        /// Gets or sets the name of the file.
        /// </summary>
        /// <exception cref="ArgumentNullException">value</exception>
        public string FileName
        {
            get { return this._fileName; }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                this._fileName = value;
            }
        }

        /// <summary>
        ///   Runs the task.
        /// </summary>
        public override void Run()
        {
            throw new NotImplementedException();
        }
    }
}
