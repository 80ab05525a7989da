using System;
using System.IO;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager {
    /// <summary>
    /// One shared options instance backed by a single XML file in the user's roaming application
    /// data folder.
    /// </summary>
    class UserOptions : IUserOptions {
        #region Constants

        /// <summary>
        /// Changing this name makes existing users' saved options unreachable, since Load looks
        /// only for this file.
        /// </summary>
        public const string OptionsFileName = "LoBDb.NET Manager.Options.xml";

        #endregion

        #region Fields

        readonly FieldCollectionSerializer _optionCollection = new FieldCollectionSerializer();
        static UserOptions _default = null;

        #endregion

        #region Default

        /// <summary>
        /// Gets the default singleton instance.
        /// </summary>
        public static UserOptions Default {
            get {
                // Lazy and not thread-safe; two threads calling this at once could create two
                // instances.
                return (_default ?? (_default = new UserOptions()));
            }
        }
        #endregion

        #region Helpers

        /// <summary>
        /// Get the path to our options folder.
        /// </summary>
        string OptionsFolder {
            get { return (Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)); }
        }

        /// <summary>
        /// Gets the path to our options file.
        /// </summary>
        string OptionsFilePath {
            get { return (Path.Combine(OptionsFolder, OptionsFileName)); }
        }

        #endregion

        #region Load / Save

        /// <summary>
        /// Load the user options.
        /// </summary>
        public void Load() {
            // A missing file is not an error; the options just stay empty until set.
            if (File.Exists(OptionsFilePath)) {
                _optionCollection.Parse(File.ReadAllText(OptionsFilePath));
            }
        }

        /// <summary>
        /// Save the user options.
        /// </summary>
        public void Save() {
            // CreateText overwrites the whole file with the current collection, so options not
            // loaded first are lost.
            using (var writer = File.CreateText(OptionsFilePath)) {
                writer.Write(_optionCollection.ToString());
            }
        }

        #endregion

        #region Options

        /// <summary>
        /// Gets the option with specified name.
        /// </summary>
        /// <param name="optionName">Name of the option to lookup.</param>
        /// <returns>Returns the specified option.</returns>
        public string GetOption(string optionName) {
            // Validate args.
            if (optionName == null) throw new ArgumentNullException("optionName");

            // Null names are rejected; a null value is passed on to SetFieldValue unchecked.
            return (_optionCollection.GetFieldValue(optionName));
        }

        /// <summary>
        /// Sets the option with specified name and value.
        /// </summary>
        /// <param name="optionName">Name of option to set.</param>
        /// <param name="optionValue">Value of option to set.</param>
        public void SetOption(string optionName, string optionValue) {
            // Validate args.
            if (optionName == null) throw new ArgumentNullException("optionName");

            _optionCollection.SetFieldValue(optionName, optionValue);
        }

        #endregion
    }

}
