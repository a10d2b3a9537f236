using Newtonsoft.Json;
using VelvaTo.SQLite.Models;
using VelvaTo.SQLite.Views.Component;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace VelvaTo.SQLite.Controllers
{
    public class DataGridViewSDController
    {
        private static string DefaultFolder { get; set; } = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

        private const string _defaultFileName = "dataGridViewSD";

        private const string _fileNameExtension = "txt";

        private const string _fileNameLog = "dataGridViewSDLog";

        /// <summary>
        /// Save the DataGridView settings in a folder.
        /// </summary>
        /// <param name="dataGridViewSettings">The list of settings.</param>
        /// <param name="settingsFileLocation">The location of the file with the settings.</param>
        /// <param name="settingsFileName">The name of the file with the settings.</param>
        /// <returns>The result of the operation.</returns>
        public static Tuple<bool, string> SaveDataGridViewSDSettings(DataGridViewSettings dataGridViewSettings, string settingsFileLocation = "", string settingsFileName = _defaultFileName)
        {
            bool status = true;
            string message = string.Empty;
            try
            {
                if (string.IsNullOrEmpty(settingsFileLocation))
                    settingsFileLocation = DefaultFolder;

                string configurationInJSON = JsonConvert.SerializeObject(dataGridViewSettings, Formatting.Indented);
                short workstationID = dataGridViewSettings.WorkstationID;
                string filePath = Path.Combine(settingsFileLocation, settingsFileName + "." + _fileNameExtension);

                if (!Directory.Exists(settingsFileLocation))
                    Directory.CreateDirectory(settingsFileLocation);

                using (StreamWriter sw = new StreamWriter(filePath))
                {
                    sw.Write(configurationInJSON);
                }
            }
            catch (Exception ex)
            {
                message = $"{nameof(SaveDataGridViewSDSettings)} Message: {ex.Message}. InnerException: {(ex.InnerException != null ? ex.InnerException.Message : string.Empty)}. StackTrace: {ex.StackTrace}.";
                status = false;
            }

            return Tuple.Create(status, message);
        }

        /// <summary>
        /// Load the settings of the DataGridViews from the settings file, or apply their default settings when the file is missing.
        /// </summary>
        /// <param name="workstationID">The workstation identifier.</param>
        /// <param name="dataGridViewSDs">The DataGridViews to apply the settings to.</param>
        /// <param name="settingsFileLocation">The location of the file with the settings.</param>
        /// <param name="settingsFileName">The name of the file with the settings.</param>
        /// <returns>The result of the operation.</returns>
        public static Tuple<bool, string> LoadDataGridViewSDSettings(short workstationID, List<DataGridView> dataGridViewSDs, string settingsFileLocation = "", string settingsFileName = _defaultFileName)
        {
            bool status = true;
            string message = string.Empty;
            try
            {
                if (string.IsNullOrEmpty(settingsFileLocation))
                    settingsFileLocation = DefaultFolder;
                string filePath = Path.Combine(settingsFileLocation, settingsFileName + "." + _fileNameExtension);

                if (File.Exists(filePath))
                {
                    string configurationInJSON = File.ReadAllText(filePath);
                    (bool newStatus, string newMessage) = SetDataGridViewSDSettings(dataGridViewSDs, configurationInJSON);
                    status = newStatus;
                    message = newMessage;
                }
                else
                {
                    //default settings
                    dataGridViewSDs?.ForEach(dataGridView =>
                    {
                        DataGridView dataGridViewSD = dataGridViewSDs.FirstOrDefault(candidate => candidate.Name == dataGridView.Name);
                        if (dataGridViewSD != null && dataGridView.DefaultDataGridViewConfiguration != null)
                        {
                            dataGridViewSD.SetDataGridViewSettings(dataGridView.DefaultDataGridViewConfiguration);
                        }
                    });
                    status = false;
                    message = $"File not found: {filePath}";
                }
            }
            catch (Exception ex)
            {
                message = $"{nameof(LoadDataGridViewSDSettings)} Message: {ex.Message}. InnerException: {(ex.InnerException != null ? ex.InnerException.Message : string.Empty)}. StackTrace: {ex.StackTrace}.";
                status = false;
            }

            return Tuple.Create(status, message);
        }

        /// <summary>
        /// Sets the settings of the given DataGridViews.
        /// </summary>
        /// <param name="dataGridViewSDs">The DataGridViews to bind these settings to.</param>
        /// <param name="dataGridViewSettingsJSON">The DataGridView settings in JSON.</param>
        public static Tuple<bool, string> SetDataGridViewSDSettings(List<DataGridView> dataGridViewSDs, string dataGridViewSettingsJSON)
        {
            bool status = true;
            string message = string.Empty;
            try
            {
                DataGridViewSettings dataGridViewSettings = JsonConvert.DeserializeObject<DataGridViewSettings>(dataGridViewSettingsJSON);
                dataGridViewSettings?.DataGridViewSettingsLists.ForEach(settingsEntry =>
                {
                    DataGridView dataGridViewSD = dataGridViewSDs.FirstOrDefault(candidate => candidate.Name == settingsEntry.Name);
                    if (dataGridViewSD != null)
                    {
                        dataGridViewSD.SetDataGridViewSettings(settingsEntry.DataGridViewConfiguration, false);
                    }
                });
            }
            catch (Exception ex)
            {
                message = $"{nameof(SetDataGridViewSDSettings)} Message: {ex.Message}. InnerException: {(ex.InnerException != null ? ex.InnerException.Message : string.Empty)}. StackTrace: {ex.StackTrace}.";
                status = false;
            }

            return Tuple.Create(status, message);
        }
    }
}
