/*
 * Loads a list of command parameter definitions from an XML file, validated against an XSD, once
 * when the service is constructed. The constructor creates the empty list and then calls
 * LoadParams. LoadParams streams the file through a validating reader, builds StringParam or
 * NumericParam objects from their child elements, and appends each one when its closing tag is
 * reached. GetParameters hands out that same list. Load failures are shown in a message box rather
 * than thrown, so a constructed service may hold a partial or empty list.
 */
using GalteNo.Models.HTTPModels;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Xml;

namespace GalteNo.General
{
    public class DataService
    {
        /// <summary>
        /// Filled only by LoadParams during construction. GetParameters returns this same instance,
        /// so every caller shares it and can change it.
        /// </summary>
        private List<Parameter> m_Params;

        public DataService()
        {
            m_Params = new List<Parameter>();

            // The list must exist before this call, because LoadParams appends to it rather than
            // creating it.
            LoadParams();
        }

        #region Static Properties

        public object ExecutingStatus { get; private set; }

        #endregion //Static Properties

        public List<Parameter> GetParameters()
        {
            return m_Params;
        }

        /// <summary>
        /// Parses Params.xml and checks it against Params.xsd from the same folder. A StringParam
        /// or NumericParam start tag creates a new current object, the start tags of its children
        /// fill that object from their text, and the matching end tag adds it to m_Params. An
        /// exception, such as a missing file or schema or a number that Int32.Parse rejects, stops
        /// parsing and shows an error box. Parameters closed before that point stay in the list.
        /// </summary>
        private void LoadParams()
        {
            XmlReader reader = null;
            try
            {
                string paramFilePath = string.Empty;
                // Under a debugger the files are read from Resources under the working directory,
                // so a working directory of C:\Build gives C:\Build/Resources/Params.xml.
                // Otherwise they come from a fixed subfolder of the common application data
                // folder.
                if (Debugger.IsAttached)
                {
                    paramFilePath = Environment.CurrentDirectory;
                    paramFilePath += "/Resources/";
                }
                else
                {
                    paramFilePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                    paramFilePath += "/Telronex/Telronex HTTP Command Creator/";  //Use this to leverage the common data folder for shared file system.
                }

                //Open XML format
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.Schemas.Add(null, paramFilePath + "Params.xsd");
                settings.ValidationType = ValidationType.Schema;
                // Because a handler is attached, schema errors and warnings are passed to it
                // instead of being thrown, so an invalid file still loads whatever it contains.
                settings.ValidationEventHandler += new System.Xml.Schema.ValidationEventHandler(L_ReaderSettings_ValidationEventHandler);

                XmlTextReader l_TextReader = new XmlTextReader(@paramFilePath + "Params.xml");
                // With no resolver, external resources referenced from the XML are not fetched
                // while it is read.
                l_TextReader.XmlResolver = null;
                // The loop reads through the validating reader, so Params.xsd checks every read.
                reader = XmlReader.Create(l_TextReader, settings);

                // Holds the parameter being built between its start and end tags. Each new
                // StringParam or NumericParam start tag replaces it.
                Parameter parameter = null;

                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element: // The node is an element.   
                            {
                                switch (reader.Name)
                                {
                                    case "StringParam":
                                        {
                                            parameter = new StringParam();
                                            break;
                                        }
                                    case "NumericParam":
                                        {
                                            parameter = new NumericParam();
                                            break;
                                        }
                                    case "Name":
                                        {
                                            // Read moves from the start tag to its text node,
                                            // whose Value is the element's text. The child cases
                                            // below use the same step.
                                            reader.Read();
                                            parameter.Name = reader.Value;
                                            break;
                                        }
                                    case "Description":
                                        {
                                            reader.Read();
                                            parameter.Description = reader.Value;
                                            break;
                                        }
                                    case "Value":
                                        {
                                            // Value entries are treated as the options of a
                                            // StringParam. AddValue also makes the first non-empty
                                            // one the current value.
                                            StringParam parameterTmp = parameter as StringParam;

                                            reader.Read();
                                            parameterTmp.AddValue(reader.Value);

                                            break;
                                        }
                                    case "Min":
                                        {
                                            NumericParam parameterTmp = parameter as NumericParam;

                                            reader.Read();
                                            // Int32.Parse uses the current culture. Text such as
                                            // "abc", or a number beyond the Int32 range, throws
                                            // and ends loading through the catch below.
                                            parameterTmp.Min = Int32.Parse(reader.Value);

                                            break;
                                        }
                                    case "Max":
                                        {
                                            NumericParam parameterTmp = parameter as NumericParam;

                                            reader.Read();
                                            parameterTmp.Max = Int32.Parse(reader.Value);

                                            break;
                                        }
                                    case "Default":
                                        {
                                            NumericParam parameterTmp = parameter as NumericParam;

                                            reader.Read();
                                            parameterTmp.Default = Int32.Parse(reader.Value);

                                            break;
                                        }
                                    case "Interface":
                                        {
                                            reader.Read();
                                            parameter.AddCmdInterface(reader.Value);
                                            break;
                                        }
                                }

                                break;
                            }
                        case XmlNodeType.EndElement:
                            {

                                // The object is added at its end tag, not its start tag, so all of
                                // its children have been read by the time it joins the list.
                                if(reader.Name == "StringParam" ||
                                    reader.Name == "NumericParam")
                                {
                                    m_Params.Add(parameter);
                                }
                                break;
                            }
                    }
                }
                // Writes the number of loaded parameters to the console as a simple load check.
                Console.WriteLine("{0} element(s)", m_Params.Count);
            }
            catch (Exception)
            {
                MessageBox.Show("Failed to load parameter file", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // Closing the validating reader closes the file under it, on failure too.
                if (null != reader)
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// Only writes schema messages to the console, with a severity prefix. It never stops the
        /// load, so content that fails validation is still parsed by the loop.
        /// </summary>
        private void L_ReaderSettings_ValidationEventHandler(object sender, System.Xml.Schema.ValidationEventArgs e)
        {
            if (e.Severity == System.Xml.Schema.XmlSeverityType.Warning)
            {
                Console.Write("WARNING: ");
                Console.WriteLine(e.Message);
            }
            else if (e.Severity == System.Xml.Schema.XmlSeverityType.Error)
            {
                Console.Write("ERROR: ");
                Console.WriteLine(e.Message);
            }
        }
    }
}
