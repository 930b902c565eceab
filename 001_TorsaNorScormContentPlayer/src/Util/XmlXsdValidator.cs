/*
 * Compiles each schema in the map, given as XSD text in the values, into one XmlSchemaSet at
 * construction. It throws ApplicationException on the first schema that cannot be read or that
 * reports errors. IsDocumentValid reads a whole XML string through a validating reader and sends
 * validation messages to XmlErrors. A syntax error goes to SchemaErrors instead. The result is
 * true only when neither happened during that call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Schema;

namespace TorsaNor.ScormContentPlayer.Util
{
    /// <summary>
    /// XmlErrors is cleared at the start of each IsDocumentValid call; SchemaErrors collect across
    /// calls and are never cleared.
    /// </summary>
    public class XmlXsdValidator
    {
        private ArrayList schemaErrors = new ArrayList();
        private ArrayList xmlErrors = new ArrayList();
        /// <summary>
        /// One settings instance kept for the validator's lifetime; it is used without validation
        /// to read the schemas, then IsDocumentValid switches it to schema validation.
        /// </summary>
        private XmlReaderSettings readerSettings = XmlSafety.SafeSettings;

        protected XmlSchemaSet schemas = new XmlSchemaSet();

        public XmlXsdValidator(IDictionary<string, string> schemaMap)
        {
            foreach (KeyValuePair<string, string> entry in schemaMap)
            {
                AddSchema(entry);
            }
        }

        public bool IsDocumentValid(string xmlDoc)
        {
            bool valid = true;
            xmlErrors.Clear();
            readerSettings.ValidationType = ValidationType.Schema;
            readerSettings.ValidationEventHandler += new ValidationEventHandler(XmlValidationHandler);
            readerSettings.Schemas = schemas;

            // Reading every node is what triggers validation, and each problem is reported to
            // XmlValidationHandler.
            XmlReader xr = XmlReader.Create(new StringReader(xmlDoc), readerSettings);
            try
            {
                while (xr.Read())
                {
                    //Ignore, we just care about validation issues
                }
            }
            catch (XmlException ex)
            {
                // A syntax error stops the read, so validation messages after that point are not
                // gathered, and the message lands in SchemaErrors rather than XmlErrors.
                schemaErrors.Add(ex.Message);
                valid = false;
            }
            finally
            {
                xr.Close();
            }

            // Example: well-formed XML with two schema violations gives false with two XmlErrors
            // entries.
            return valid && xmlErrors.Count == 0;
        }

        private void XmlValidationHandler(object sender, ValidationEventArgs args)
        {
            xmlErrors.Add(args.Message);
        }

        private void XsdValidationHandler(object sender, ValidationEventArgs args)
        {
            schemaErrors.Add(args.Message);
        }

        private void AddSchema(KeyValuePair<string, string> schemaMapEntry)
        {
            try
            {
                schemas.Add(
                    XmlSchema.Read(XmlReader.Create(new StringReader(schemaMapEntry.Value), readerSettings),
                        new ValidationEventHandler(XsdValidationHandler)));
            }
            catch (Exception e)
            {
                throw new ApplicationException(
                    "XmlValidator created using an invalid schema.", e);
            }

            // Checked after each schema is added, so warnings or errors reported while reading any
            // schema make construction fail.
            if (schemaErrors.Count > 0)
            {
                throw new ApplicationException("XmlValidator created using an invalid schema.");
            }
        }

        /// <summary>
        /// The setters replace the lists the validator writes to, so later calls add to whatever
        /// list was assigned.
        /// </summary>
        public ArrayList SchemaErrors
        {
            get { return schemaErrors; }
            set { schemaErrors = value; }
        }

        public ArrayList XmlErrors
        {
            get { return xmlErrors; }
            set { xmlErrors = value; }
        }
    }
}
