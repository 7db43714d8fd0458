using System;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;

namespace DeviceUpdater
{
    /// <summary>
    /// Extensions for the application
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Validate an <see cref="XDocument"/> against an <see cref="XmlSchema"/>.
        /// </summary>
        /// <param name="document">The <see cref="XDocument"/> to validate.</param>
        /// <param name="schema">The <see cref="XmlSchema"/> to use for validation.</param>
        public static bool Validate(this XDocument document, XmlSchema schema)
        {
            // prepare validation schema set
            var schemaSet = new XmlSchemaSet();
            schemaSet.Add(schema);

            try
            {
                var settings = new XmlReaderSettings {
                    ValidationType = ValidationType.Schema
                };
                // With warnings reported, a warning also reaches the handler below and fails
                // validation.
                settings.ValidationFlags |= XmlSchemaValidationFlags.ReportValidationWarnings;
                settings.Schemas = schemaSet;
                // Throwing aborts reading at the first problem, so a document with errors or
                // warnings stops here.
                settings.ValidationEventHandler += (s, args) => { 
                    throw args.Exception; 
                }; 
                using (var xmlReader = XmlReader.Create(document.CreateReader(), settings)) {
                    // Validation happens only while reading, so the whole document has to be read
                    // through.
                    while (xmlReader.Read()) { }
                }
                return true;
            }
            catch (Exception)
            {
                // Every exception ends here, so callers cannot tell a schema error from any other
                // failure.
                return false;
            }
        }
    }
}
