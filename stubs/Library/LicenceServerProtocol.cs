// Stand-in for the licence server's protocol classes (Command_Console): the product and request codes
// that travel in the UDP messages, and the XML forms of a product's licence permissions and of a
// connected client. The licence-server stand-in (stubs/LicenceServerStandIn) uses the same file.
using System;
using System.Xml;

namespace Command_Console
{
    public class QSClient
    {
        public enum QSPRODUCT { QSRecorder, QSPlayer, QSViewer, QSManager }

        public enum LICENCE_RETURN
        {
            LICENCE_SUCCESS,
            LICENCE_INVALID_REQUEST,
            LICENCE_INVALID_VERSION,
            LICENCE_EXPIRED,
            LICENCE_NUM_EXCEEDED,
            LICENCE_NOT_REGISTERED
        }

        public enum LICENCE_REQUEST { REQUEST_LICENCE, RETURN_LICENCE }

        public QSPRODUCT Product;
        public string ComputerName = "";
        public string UserName = "";
        public string Version = "";
        public string ModuleKey = "";

        public string DictionaryKey
        {
            get { return ModuleKey + "_" + ComputerName + "_" + UserName; }
        }

        public static QSPRODUCT getProductType(string name)
        {
            return (QSPRODUCT)Enum.Parse(typeof(QSPRODUCT), name);
        }

        /// <summary>Reads a clientdetail element; null when it is not one.</summary>
        public static QSClient decodeXML(XmlElement node)
        {
            try
            {
                QSClient client = new QSClient();
                client.Product = getProductType(node.GetAttribute("product"));
                client.ComputerName = node.GetAttribute("computer");
                client.UserName = node.GetAttribute("user");
                client.Version = node.GetAttribute("version");
                client.ModuleKey = node.GetAttribute("key");
                return client;
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        public XmlElement encodeXML(XmlDocument doc)
        {
            XmlElement e = doc.CreateElement("clientdetail");
            e.SetAttribute("product", Product.ToString());
            e.SetAttribute("computer", ComputerName);
            e.SetAttribute("user", UserName);
            e.SetAttribute("version", Version);
            e.SetAttribute("key", ModuleKey);
            return e;
        }

        public override string ToString()
        {
            return ComputerName + " " + UserName + " " + Version;
        }
    }

    public class LicencePermissions
    {
        public const int DEFAULT_PERSISTENCE = 30;

        public QSClient.QSPRODUCT Product;
        public int NumLicences;
        public int Version;
        public string LicenceNumber;
        public DateTime MaintenanceDate;
        public int PersistenceMinutes;
        public bool Leased;

        public LicencePermissions(QSClient.QSPRODUCT product, int num_licences, int version, string licence_number,
            DateTime maintenance_date, int persistence_minutes, bool leased)
        {
            Product = product;
            NumLicences = num_licences;
            Version = version;
            LicenceNumber = licence_number;
            MaintenanceDate = maintenance_date;
            PersistenceMinutes = persistence_minutes;
            Leased = leased;
        }

        public static LicencePermissions generateFromXML(XmlElement node)
        {
            try
            {
                return new LicencePermissions(QSClient.getProductType(node.GetAttribute("product")),
                    int.Parse(node.GetAttribute("licences")), int.Parse(node.GetAttribute("version")),
                    node.GetAttribute("number"), DateTime.Parse(node.GetAttribute("maintenance")),
                    int.Parse(node.GetAttribute("persistence")), node.GetAttribute("leased") == "true");
            }
            catch (FormatException)
            {
                return null;
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        public XmlElement encodeXML(XmlDocument doc)
        {
            XmlElement e = doc.CreateElement("permission");
            e.SetAttribute("product", Product.ToString());
            e.SetAttribute("licences", NumLicences.ToString());
            e.SetAttribute("version", Version.ToString());
            e.SetAttribute("number", LicenceNumber);
            e.SetAttribute("maintenance", MaintenanceDate.ToString("yyyy-MM-dd"));
            e.SetAttribute("persistence", PersistenceMinutes.ToString());
            e.SetAttribute("leased", Leased ? "true" : "false");
            return e;
        }

        public override string ToString()
        {
            return Product + ": " + NumLicences + " licences, version " + Version + ", number " + LicenceNumber
                + ", maintenance " + MaintenanceDate.ToString("dd-MMM-yyyy") + ", persistence " + PersistenceMinutes
                + " min" + (Leased ? ", leased" : "");
        }
    }
}
