/*
 * Holds one customer record read from the first row of a query result. It derives a license type
 * from two digits of the serial. It also builds a machine identifier from WMI processor data,
 * falling back to the Windows account name and then the computer name.
 */
using System;
using System.Collections;
using System.Data;


namespace LorviRex
{
	
	class Customer
	{
		/// <summary>
		/// Stays -1 unless loadFromDataTable finds a row and assigns it from column 0.
		/// </summary>
		public int id =-1;
		public string first_name="";
		public string last_name="";
		public string business_name="";
		public string street_address="";
		public string rd_address="";
		public string town="";
		public string other_address="";
		public string phone="";
		public string fax="";
		public string mobile="";
		public string email="";
		public string serial="";
		public string version="";
		public int installs ;
		public int installcnt;
		public int backups;
		public ArrayList installDates = new ArrayList();
		public int dealer;
        public static int LICENCEDATALENTH = 6;
		/// <summary>
		/// Recomputed from serial on every read; nothing is cached.
		/// </summary>
		public int license_type
		{
			get
			{
				return getLicenseType(serial);
			}
		}
		
		/// <summary>
		/// Adds the digits at positions 3 and 9, takes the last digit of the sum and subtracts it
		/// from 10; results 1 to 6 are returned as they are, anything else as 0. Example: 2 and 4
		/// sum to 6, giving 4; 5 and 7 sum to 12, giving 10-2=8 and so 0. A serial of 11 characters
		/// or fewer returns 0, and a non-digit at either position makes int.Parse throw.
		/// </summary>
		public static int getLicenseType(string serial)
		{
			if (serial.Length>11)
			{
				string s = serial.ToString();
				
                int i = int.Parse(s[3].ToString()) + int.Parse(s[9].ToString());
				
                string r = i.ToString();
				switch (10-int.Parse(r[r.Length-1].ToString()))
				{
					case 1:
						return 1;
						
					case 2:
						return 2;
						
					case 3:
						return 3;
						
					case 4:
						return 4;
						
					case 5:
						return 5;
						
					case 6:
						return 6;
						
					default:
						return 0;
						
				}
			}
			else
				return 0;
		}
		
		
		public void loadFromDataTable(System.Data.DataTable dt )
		{
			// Only the first row is read, and only when at least 18 columns exist; otherwise every
			// field keeps its previous value. The unboxing casts need each column's type to match
			// exactly (int, string or short), so a DBNull or a wider type throws
			// InvalidCastException.
			if (dt.Rows.Count>0&&dt.Columns.Count>=18)
			{
				DataRow cr = dt.Rows[0];
				id =(int) cr[0];
				first_name = (string) cr[1];
				last_name = (string) cr[2];
				business_name = (string) cr[3];
				street_address = (string) cr[4];
				rd_address= (string) cr[5];
				town = (string) cr[6];
				other_address = (string) cr[7];
				phone = (string) cr[8];
				fax = (string) cr[9];
				mobile = (string) cr[10];
				email =  (string) cr[11];
				serial = (string) cr[12];
				installs = (short) cr[13];
                // Formatted rather than cast, so this column may be of any type and a DBNull
                // becomes an empty string.
                version = String.Format("{0}",cr[14]);
				installcnt = (int) cr[15];
				backups = (short) cr[16];
				dealer = (int) cr[17];
			}
		}
		
		/// <summary>
		/// Returns the property's text, or an empty string when the property or its value is null.
		/// </summary>
		public static string getManagementObject(System.Management.ManagementObject mo,string key)
		{
			System.Management.PropertyData pd = mo.Properties[key] ;
			if (pd!=null && pd.Value!=null)
				return pd.Value.ToString();
			else 
				return "";
		}
		
		/// <summary>
		/// Takes the first processor instance that yields a non-empty value. It tries UniqueId,
		/// then ProcessorId, then Name (or Manufacturer when Name is empty) with MaxClockSpeed
		/// appended.
		/// </summary>
		public static string getCPUID()
		{
			
			string sID = string.Empty;
			
			//Check Processor ID
			System.Management.ManagementClass mc = new System.Management.ManagementClass("Win32_Processor");
			if (mc != null)
			{
				System.Management.ManagementObjectCollection moc = mc.GetInstances();
				if (moc!=null)
				{
					foreach(System.Management.ManagementObject mo in moc)
					{
						if (sID=="")
						{
							sID = getManagementObject(mo, "UniqueId");
							if (sID=="")
							{
								sID = getManagementObject(mo, "ProcessorId");
								if (sID=="")
								{
									sID = getManagementObject(mo, "Name");
									if (sID=="")
									{
										sID = getManagementObject(mo, "Manufacturer");
									}
									sID += getManagementObject(mo, "MaxClockSpeed");
								}
							}
						}
					}
				}
			}
			// When no processor gives a value, uses the current Windows account name, then the
			// computer name; any exception here is swallowed, so the result can still be empty.
			if (sID=="")
			{
				
				try
				{
					System.Security.Principal.WindowsIdentity win =System.Security.Principal.WindowsIdentity.GetCurrent();
					if (win!=null)
						sID = win.Name.ToString();
					if (sID=="")
						sID = System.Windows.Forms.SystemInformation.ComputerName.ToString();
				}
				catch 
				{
				}
			}
			return sID;
		}
		
		
		
	}
}
