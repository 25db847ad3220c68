using System;
using System.Linq;
using TALVIDEX.Common.GIS.Objects;

namespace TALVIDEX.VRI.RtuRouter
{
	class PacketGenerator
	{

		public static Packet make_request_packet(int address, int num_bytes)
		{
			return make_request_packet(address, num_bytes, true);
		}

		public static Packet make_request_packet(int address, int num_bytes, bool add_asterix)
		{
			// Both fields go out low byte first, e.g. address 0x1234 becomes "3412".
			string packet_address = get_hexstring_littleendian(address, 2);
			string num_bytes_to_get = get_hexstring_littleendian(num_bytes, 2);

			Packet data_packet = new Packet();
			data_packet.Add(packet_address);
			data_packet.Add(num_bytes_to_get);

			// A read is sent as a write to address 0x8000 whose data holds the target address and
			// byte count.
			return make_write_packet(0x8000/*read*/, data_packet, add_asterix);
		}

		public static Packet make_write_packet(int address, Packet data_packet)
		{
			return make_write_packet(address, data_packet, true);
		}
		public static Packet make_write_packet(int address, Packet data_packet, bool add_asterix)
		{
			return make_write_packet(address, data_packet, add_asterix, true);
		}
		public static Packet make_write_packet(int address, Packet data_packet, bool add_asterix, bool add_carriage_return)
		{
			//COMMAND =============================
			// /			#query/command start?
			//  xxxx		#address
			//      yyyy	#bytes_packet_length
			//          [DATA]
			//              ?
			//                */n
			//=====================================
			string packet_address = string.Format("{0:X4}", address);

			//length of data is specified in hexadecimal, two hex digits per byte of data
			string bytes_packet_length = string.Format("{0:X4}", (data_packet.Length / 2));

			Packet full_packet = new Packet();
			full_packet.Add(packet_address);
			full_packet.Add(bytes_packet_length);

			Packet packet = new Packet();
			// The header checksum covers only the address and length, and the data checksum covers
			// only the data.
			packet += ("/") + full_packet + full_packet.Checksum +		//commands start with "/", then a header with the address and length, then checksum
				data_packet + data_packet.Checksum;						//the data bytes packaged up, then their checksum
																		//CR and * are for the terminal, not RTU
			if (add_carriage_return)
			{
				packet.Add("\r");
			}
			if (add_asterix)
			{
				packet += ("*");
			}

			return packet;
		}

		public static string get_hexstring_littleendian(int value, int bytes)
		{
			// The value is padded to bytes*2 digits, then the two-digit pairs are taken in reverse
			// order.
			string hexstring_big = String.Format("{0:X" + (bytes * 2) + "}", value);

			string hexstring_little = "";
			for (int i = 0; i < bytes; i++)
			{
				// For 0x1234 over 2 bytes, the pairs "12","34" become "3412".
				hexstring_little += hexstring_big.Substring((bytes - 1 - i) * 2, 2);
			}
			return hexstring_little;
		}

		public static string get_hexstring_littleendian(uint value, int bytes)
		{
			string hexstring_big = String.Format("{0:X" + (bytes * 2) + "}", value);

			string hexstring_little = "";
			for (int i = 0; i < bytes; i++)
			{
				hexstring_little += hexstring_big.Substring((bytes - 1 - i) * 2, 2);
			}
			return hexstring_little;
		}

		public static string compose32(int value)
		{
			return get_hexstring_littleendian(value,4);
		}

		public static string compose16(uint value)
		{
			return get_hexstring_littleendian(value, 2);
		}

		public static string compose8(int value)
		{
			return get_hexstring_littleendian(value, 1);
		}

		/// <summary>
		/// For 60000 (0x0000EA60) this gives "000060EA", the pairs swapped within each 16-bit half.
		/// </summary>
		public static string compose32_plan_rate(int value)	//specifically for plan rate, which looks like abcd -> cdab, and must be passed as an int
		{
			//correct /SG 0000 0001 EA60 byte reversed twice    EA600100 -> plans at 1 meter/second

			String hex = String.Format("{0:X8}", value);
			return hex.Substring(2,2) + hex.Substring(0,2) + hex.Substring(6,2) + hex.Substring(4,2);
			
		}

		public static string compose_position(double position)
		{
			//valid values range from 0 to 360 degrees, invalid is anything else such as 361
			if (position == 360) position = 0;	//set 360 to 0
			// Anything outside 0 to 360 is sent as the 0xFFFF marker.
			if (position < 0 || position > 360) return compose16(0xFFFF);  //0 is up, 90 is right, 180 is down, 270 is left
			// Positions are sent in tenths of a degree, so 90.5 becomes 905 (0x0389), sent as
			// "8903".
			return compose16((uint)((position) * 10));
		}

		public static string compose_plan_number(int plan_number)
		{
			// This wire mapping must stay the inverse of parse_plan_number; unknown plan numbers
			// are sent as 0, the same as none.
			switch (plan_number)
			{
				case 0:	//"NONE"
					return compose8(0);
				case 13://"PLAN_13"
					return compose8(2);
				case 14://"PLAN_14"
					return compose8(3);
				case 15://"PLAN_15"
					return compose8(1);
				case 16://"PLAN_16"
					return compose8(4);
				default:
					return compose8(0);
			}
		}

		public static byte[] StringToByteArray(string hex)
		{
			// Reads two characters per byte; an odd-length string throws on its last character.
			return Enumerable.Range(0, hex.Length)
							 .Where(x => x % 2 == 0)
							 .Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
							 .ToArray();
		}



		public static int parse8(Packet p, int string_start)
		{
			// Returns 0 unless at least one character follows the two-character field.
			if (string_start + 2 < p.Length)
			{
				string x = p.String.Substring(string_start, 2);
				byte[] b = StringToByteArray(x);	//parse into an array of bytes
				int result = b[0];
				return result;
			}
			return 0;
		}

		public static uint parse16(Packet p, int string_start)
		{
			// Returns 0 unless at least one character follows the four-character field.
			if (string_start + 4 < p.Length)
			{
				string x = p.String.Substring(string_start, 4);//hex string
				byte[] b = StringToByteArray(x);	//convert to bytes
				// The wire bytes are low byte first, so "8903" reads back as 905.
				uint result = BitConverter.ToUInt16(b, 0);
				return result;
			}
			return 0;
		}

		public static int parse32(Packet p, int string_start)
		{
			string x = p.String.Substring(string_start, 8);//hex string
			byte[] b = StringToByteArray(x);	//convert to bytes

			// "AABBCCDD" is rearranged to BB AA DD CC before being read as a little-endian int.
			byte[] b_little_endian = {	//swap the bytes within each 16-bit half
											b[1],
											b[0],
											b[3],
											b[2],
										};

			int result = BitConverter.ToInt32(b_little_endian, 0);
			return result;
		}


		public static int parse32_byteswap(Packet p, int string_start)
		{
			string x = p.String.Substring(string_start, 8);//hex string
			byte[] b = StringToByteArray(x);	//convert to bytes

			int result = BitConverter.ToInt32(b, 0);
			return result;
		}

		public static double rate_calc32(Packet p, int string_start)
		{
			// A raw value of 1000000 gives 1.0 meter/second.
			return ((double)parse32_byteswap(p, string_start) / 1000000.0);//convert to meters/second
		}

		public static int parse_plan_number(Packet p, int string_start)
		{
			// Inverse of compose_plan_number; unknown codes read as plan 0.
			switch (parse8(p, string_start))
			{
				case 0:
					return 0;
				case 1:
					return 15;
				case 2:
					return 13;
				case 3:
					return 14;
				case 4:
					return 16;
				default:
					return 0;
			}

		}

	}
}
