/*
 * Describes a licence server machine as XML. encodeXML writes this machine's version, startup
 * time, uptime, current time, hardware identifiers and TCP port, and createFromXml reads such an
 * element back into an instance. Equality, hashing and ordering use only the computer name, CPU id
 * and BIOS serial. Hard drive serial, port, times and version do not affect identity.
 */
using System;
using System.Globalization;
using System.Xml;

namespace SyneRio.LicenceServerManager
{
	public class ServerDetails : IComparable
	{
		/// <summary>
		/// Captured once when the type is initialised. encodeXML reports it and measures uptime
		/// from it.
		/// </summary>
		private static DateTime _app_startup_time = DateTime.Now;
		/// <summary>
		/// Set this through MachineTCPPort before calling encodeXML, or the port element reports 0.
		/// </summary>
		private static int _machine_tcp_port = 0;

		public const string INFO_HEADER = "serverinfo";
		private const string STARTUP_TIME = "startuptime";
		private const string APP_VERSION = "appversion";
		private const string UPTIME = "uptime";
		private const string CURRENT_TIME = "currenttime";
		private const string COMPUTER_NAME = "computername";
		private const string BIOS_SERIAL = "biosserial";
		private const string CPU_ID = "cpuid";
		private const string HARDDRIVE_ID = "harddrive";
		private const string TCP_PORT = "port";

		private string _computer_name = "";
		private string _cpu_id = "";
		private string _bios_serial = "";
		private string _hard_drive_serial = "";
		private int _tcp_port;

		private DateTime _start_time = DateTime.MinValue;
		private DateTime _last_response_time = DateTime.MinValue;
		private string _app_version = "";

		public static int MachineTCPPort
		{
			set { _machine_tcp_port = value; }
			get { return _machine_tcp_port; }
		}
		public string ComputerName
		{
			get { return _computer_name; }
		}
		public int TCPPort
		{
			get { return _tcp_port; }
		}
		public string CPUId
		{
			get { return _cpu_id; }
		}
		public string BiosSerial
		{
			get { return _bios_serial; }
		}
		public string HardDriveSerial
		{
			get { return _hard_drive_serial; }
		}

		static public bool operator !=(ServerDetails a, ServerDetails b)
		{
			return !(a == b);
		}

		static public bool operator ==(ServerDetails l, ServerDetails r)
		{
			// Two nulls are equal and a null left side never equals a non-null right side. A
			// non-null left side defers to CompareTo, which returns 1 for a null right side.
			if (ReferenceEquals(l, null))
			{
				return ReferenceEquals(r, null);
			}
			return l.CompareTo(r) == 0;
		}

		public override bool Equals(object obj)
		{
			// obj must be null or a ServerDetails, because the cast in CompareTo throws for any
			// other type.
			return CompareTo(obj) == 0;
		}

		//implemented as per guidlines for GetHashCode()
		public override int GetHashCode()
		{
			// Hashes the same three fields that CompareTo compares, so instances that compare
			// equal also hash equally. unchecked lets the multiply-add wrap on overflow instead of
			// throwing.
			int hash = 17;
			int sum = unchecked(hash * 29 + _computer_name.GetHashCode());
			sum = unchecked(sum * 29 + _cpu_id.GetHashCode());
			sum = unchecked(sum * 29 + _bios_serial.GetHashCode());
			return sum;
		}

		public int CompareTo(object obj)
		{
			if (obj == null)
			{
				// Any instance sorts after null.
				return 1;
			}
			ServerDetails r = (ServerDetails)obj;
			// Orders by computer name, then CPU id, then BIOS serial. For example, equal names
			// with CPU ids "A" and "B" give a negative result without the BIOS serial being
			// checked.
			int result = string.Compare(_computer_name, r._computer_name);
			if (result == 0)
			{
				result = string.Compare(_cpu_id, r._cpu_id);
				if (result == 0)
				{
					result = string.Compare(_bios_serial, r._bios_serial);
				}
			}
			return result;
		}

		public static ServerDetails createFromXml(XmlElement server_element)
		{
			ServerDetails returnVal = null;

			try
			{
				ServerDetails d = new ServerDetails();

				// Each child node is cast to XmlElement, so a text or comment child throws and the
				// method returns null. Unknown names, including the uptime element, fall through
				// the switch and are ignored.
				foreach (XmlElement inner_element in server_element)
				{
					string element_name = inner_element.Name;
					string element_value = inner_element.InnerText;
					switch (element_name)
					{
						case STARTUP_TIME:
							// A bad date or port value throws into the catch, discarding the whole
							// result rather than keeping the fields read so far.
							d._start_time = DateTime.Parse(element_value, CultureInfo.InvariantCulture);
							break;
						case APP_VERSION:
							d._app_version = element_value;
							break;
						case CPU_ID:
							d._cpu_id = element_value;
							break;
						case BIOS_SERIAL:
							d._bios_serial = element_value;
							break;
						case CURRENT_TIME:
							d._last_response_time = DateTime.Parse(element_value, CultureInfo.InvariantCulture);
							break;
						case COMPUTER_NAME:
							d._computer_name = element_value;
							break;
						case HARDDRIVE_ID:
							d._hard_drive_serial = element_value;
							break;
						case TCP_PORT:
							d._tcp_port = int.Parse(element_value);
							break;
					}
					// Set only inside the loop, so an element with no children yields null.
					returnVal = d;
				}
			}
			catch (Exception)
			{
				returnVal = null; // we'll return null if this fails.
			}

			return returnVal;
		}

		/// <summary>
		/// Encode a XML element with this machine's server information.
		/// </summary>
		/// <param name="doc">The destination XML document</param>
		public static XmlElement encodeXML(XmlDocument doc)
		{
			// doc only creates the nodes. The returned element is not attached, so the caller must
			// append it.
			XmlElement e = doc.CreateElement(INFO_HEADER);
			XmlElement c = doc.CreateElement(APP_VERSION);
			c.InnerText = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            e.AppendChild(c);
			c = doc.CreateElement(STARTUP_TIME);
			// createFromXml parses this text with the invariant culture, so dateTimeToString must
			// produce a format it accepts.
			c.InnerText = LicenceClientManagerInterface.dateTimeToString(_app_startup_time);
			e.AppendChild(c);
			c = doc.CreateElement(UPTIME);
			TimeSpan uptime = DateTime.Now - _app_startup_time;
			// Written for display only, since createFromXml skips this element.
			c.InnerText = uptime.ToString();
			e.AppendChild(c);
			c = doc.CreateElement(CURRENT_TIME);
			c.InnerText = LicenceClientManagerInterface.dateTimeToString(DateTime.Now);
			e.AppendChild(c);
			c = doc.CreateElement(COMPUTER_NAME);
			c.InnerText = Systeminfo.ComputerName;
			e.AppendChild(c);
			c = doc.CreateElement(BIOS_SERIAL);
			c.InnerText = Systeminfo.BiosSerial;
			e.AppendChild(c);
			c = doc.CreateElement(CPU_ID);
			c.InnerText = Systeminfo.CPUId;
			e.AppendChild(c);
			c = doc.CreateElement(HARDDRIVE_ID);
			c.InnerText = Systeminfo.HardDriveSerialNumber;
			e.AppendChild(c);
			c = doc.CreateElement(TCP_PORT);
			c.InnerText = ServerDetails.MachineTCPPort.ToString();
			e.AppendChild(c);
			return e;
		}
	}
}
