namespace Lormevex.Core
{
    /// <summary>
    /// Outline of a backup of a Domain; the constructor and both save methods have empty bodies.
    /// </summary>
    public class Backup
    {
        /// <summary>
        /// Gets or sets a file name.
        /// </summary>
        public string FileName
        {
            get;
            set;
        }

        public Backup(Domain domain)
        {
             
        }

        /// <summary>
        /// Backup data.
        /// </summary>
        public void Save()
        {
             
        }

        /// <summary>
        /// Returns void, so a caller cannot await or observe completion.
        /// </summary>
        public void SaveAsync()
        {
             
        }
    }
}
