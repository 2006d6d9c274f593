/*
 * Encodes requests and decodes responses in BER tag-length-value form, each holding one variable
 * binding. GetBytes works from the public fields. It encodes each field into its own
 * tag-length-value array, sizes the sequence headers from those arrays, and copies everything into
 * one buffer in wire order. The byte-array constructor walks a response the other way with one
 * shared read position. Each reader checks the expected tag, reads the length and moves past the
 * contents. Both directions map the leading "1.3" of an object ID to the single arc value 43.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text;

namespace landetro.NSM.SNMPLib
{
    /// <summary>
    /// This class is a Lightweight SNMP implementation for MANAGER side.
    /// Supports only v1 and v2c
    /// </summary>
    public class SNMPPacket
    {
        /// <summary>
        /// SNMP Version
        /// 0 for SNMPv1,1 for SNMPv2
        /// </summary>
        public long Version = 0;

        /// <summary>
        /// Community string
        /// </summary>
        public string Community = null;

        /// <summary>
        /// Type of Snmp Request
        /// GetRequest,GetNext,GetBulkRequest,SetRequest
        /// </summary>
        public SnmpType PacketType;

        /// <summary>
        /// RequestID
        /// </summary>
        public long RequestID = 0;
        /// <summary>
        /// Error
        /// </summary>
        public long Error = 0;       
        /// <summary>
        /// Error Index
        /// </summary>
        public long Index = 0;
        /// <summary>
        /// Object ID of the requested OID
        /// </summary>
        public string ObjectID = null;

        /// <summary>
        /// Type of value returned or to be sent
        /// </summary>
        public SnmpType ValueType;

        /// <summary>
        /// Value of the requested OID. if Query response failed, then it is null
        /// </summary>
        public object Value;

        public SNMPPacket()
        { 
        }

        /// <summary>
        /// Parses a GetResponse (PDU tag 0xa2) and reads only its first variable binding. Any tag
        /// mismatch, or a read past the array end, throws into the empty catch. The object then
        /// keeps whatever fields were set before the failure, so a PDU with another tag leaves only
        /// Version and Community filled. Packet is only read, never modified, and PacketType is not
        /// set here.
        /// </summary>
        public SNMPPacket(ref byte[] Packet)
        {
            try
            {
                int Pos = 0;

                // The returned sequence lengths are not used; each element below is bounded by its
                // own length.
                GetSNMPSequence(ref Packet, ref Pos, 0x30);
                Version = GetSNMPInteger(ref Packet, ref Pos);
                Community = GetSNMPString(ref Packet, ref Pos);
                GetSNMPSequence(ref Packet, ref Pos, 0xa2);
                RequestID = GetSNMPInteger(ref Packet, ref Pos);
                Error = GetSNMPInteger(ref Packet, ref Pos);
                Index = GetSNMPInteger(ref Packet, ref Pos);
                // The first sequence is the variable-binding list and the second is the single
                // binding inside it.
                GetSNMPSequence(ref Packet, ref Pos, 0x30);
                GetSNMPSequence(ref Packet, ref Pos, 0x30);
                ObjectID = GetSNMPObjectID(ref Packet, ref Pos);
                ValueType = 0;
                Value = null;
                // A non-zero error status leaves ValueType 0 and Value null, even when the reply
                // carries a value.
                if (Error == 0)
                {
                    // The tag is peeked without advancing Pos, because each reader below checks
                    // and consumes it again.
                    ValueType = (SnmpType)Packet[Pos];
                    switch (ValueType)
                    {
                        // Boolean and the counter, gauge, opaque, address and 64-bit types go
                        // through the tag-taking reader, which reads the bytes as unsigned.
                        case landetro.NSM.SNMPLib.SnmpType.Boolean:
                            Value = GetSNMPInteger(ref Packet, ref Pos, (byte)ValueType);
                            break;
                        case landetro.NSM.SNMPLib.SnmpType.Integer:
                            Value = GetSNMPInteger(ref Packet, ref Pos);
                            break;
                        case landetro.NSM.SNMPLib.SnmpType.OctetString:
                            Value = GetSNMPString(ref Packet, ref Pos);
                            break;
                        case landetro.NSM.SNMPLib.SnmpType.Null:
                            Value = GetSNMPNull(ref Packet, ref Pos);
                            break;
                        case landetro.NSM.SNMPLib.SnmpType.ObjectIdentifier:
                            Value = GetSNMPObjectID(ref Packet, ref Pos);
                            break;
                        case landetro.NSM.SNMPLib.SnmpType.IPAddress:
                            Value = GetSNMPIPAddress(ref Packet, ref Pos);
                            break;
                        case landetro.NSM.SNMPLib.SnmpType.Counter32:
                            Value = GetSNMPInteger(ref Packet, ref Pos, (byte)ValueType);
                            break;
                        case landetro.NSM.SNMPLib.SnmpType.Gauge:
                            Value = GetSNMPInteger(ref Packet, ref Pos, (byte)ValueType);
                            break;
                        case landetro.NSM.SNMPLib.SnmpType.TimeTicks:
                            // TimeTicks count hundredths of a second, so 6000 becomes 600,000,000
                            // TimeSpan ticks, which is one minute.
                            Value = new TimeSpan(GetSNMPInteger(ref Packet, ref Pos, (byte)ValueType) * 100000);
                            break;
                        case landetro.NSM.SNMPLib.SnmpType.Opaque:
                            Value = GetSNMPInteger(ref Packet, ref Pos, (byte)ValueType);
                            break;
                        case landetro.NSM.SNMPLib.SnmpType.NetAddress:
                            Value = GetSNMPInteger(ref Packet, ref Pos, (byte)ValueType);
                            break;
                        case landetro.NSM.SNMPLib.SnmpType.Counter64:
                            Value = GetSNMPInteger(ref Packet, ref Pos, (byte)ValueType);
                            break;
                        case landetro.NSM.SNMPLib.SnmpType.UInt32:
                            Value = GetSNMPInteger(ref Packet, ref Pos, (byte)ValueType);
                            break;
                        // Any unlisted tag is kept as dash-separated hex of its contents, for
                        // example "0A-FF".
                        default:
                            Value = GetSNMPBinary(ref Packet, ref Pos);
                            break;
                    }
                }
            }
            catch
            { ;}
        }
        
        /// <summary>
        /// Return the byte Array for sending as Udp packet
        /// </summary>
        /// <returns></returns>
        public byte[] GetBytes()
        {
            // A request ID of 0 is sent as 1, and the field is updated to match.
            if (RequestID == 0) RequestID = 1;

            byte[] ByteVersion = SNMPInteger(Version);
            byte[] ByteCommunity = SNMPString(Community);
            byte[] ByteRequestID = SNMPInteger(this.RequestID);
            byte[] ByteError = SNMPInteger(Error);
            byte[] ByteIndex = SNMPInteger(Index);
            byte[] ByteObjectID = SNMPObjectID(this.ObjectID);
            // A SetRequest carries Value as ValueType; other requests, such as Get and GetNext,
            // carry Null.
            byte[] ByteObjectValue = (PacketType == SnmpType.SetRequestPDU) ? SNMPValue() : SNMPNull();

            // The constant 8 counts four sequence headers of two bytes each (a tag plus one length
            // byte): the message, the PDU, the binding list and the single binding.
            byte[] Buffer = new byte[8 + ByteVersion.Length + ByteCommunity.Length + ByteRequestID.Length + ByteError.Length + ByteIndex.Length + ByteObjectID.Length + ByteObjectValue.Length];

            // The message header's length covers everything after its own two bytes.
            byte[] SNMPHeder = SNMPSequence(0x30, Buffer.Length - 2);
            // The PDU content is the three integers plus two nested sequence headers (4 bytes)
            // plus the OID and the value.
            int Length = 4 + ByteRequestID.Length + ByteError.Length + ByteIndex.Length + ByteObjectID.Length + ByteObjectValue.Length;
            // The PDU header's tag is the PacketType value itself, so PacketType must hold a PDU
            // type such as SetRequestPDU.
            byte[] SNMPGetType = SNMPSequence((long)this.PacketType, Length);
            // The binding list holds one binding, which is that binding's two-byte header plus the
            // OID and the value.
            Length = 2 + ByteObjectID.Length + ByteObjectValue.Length;
            byte[] ByteValueKeyPairs = SNMPSequence(0x30, Length);
            Length = ByteObjectID.Length + ByteObjectValue.Length;
            byte[] ByteValueKeyPair = SNMPSequence(0x30, Length);

            // The copies below follow wire order: message header, version, community, PDU header,
            // request ID, error status, error index, list header, binding header, OID, value. For
            // example, version 0 is written as 02 01 00.
            int Pos = 0;

            System.Buffer.BlockCopy(SNMPHeder, 0, Buffer, Pos, SNMPHeder.Length);
            Pos += SNMPHeder.Length;

            System.Buffer.BlockCopy(ByteVersion, 0, Buffer, Pos, ByteVersion.Length);
            Pos += ByteVersion.Length;

            System.Buffer.BlockCopy(ByteCommunity, 0, Buffer, Pos, ByteCommunity.Length);
            Pos += ByteCommunity.Length;

            System.Buffer.BlockCopy(SNMPGetType, 0, Buffer, Pos, SNMPGetType.Length);
            Pos += SNMPGetType.Length;

            System.Buffer.BlockCopy(ByteRequestID, 0, Buffer, Pos, ByteRequestID.Length);
            Pos += ByteRequestID.Length;

            System.Buffer.BlockCopy(ByteError, 0, Buffer, Pos, ByteError.Length);
            Pos += ByteError.Length;

            System.Buffer.BlockCopy(ByteIndex, 0, Buffer, Pos, ByteIndex.Length);
            Pos += ByteIndex.Length;

            System.Buffer.BlockCopy(ByteValueKeyPairs, 0, Buffer, Pos, ByteValueKeyPairs.Length);
            Pos += ByteValueKeyPairs.Length;

            System.Buffer.BlockCopy(ByteValueKeyPair, 0, Buffer, Pos, ByteValueKeyPair.Length);
            Pos += ByteValueKeyPair.Length;

            System.Buffer.BlockCopy(ByteObjectID, 0, Buffer, Pos, ByteObjectID.Length);
            Pos += ByteObjectID.Length;

            System.Buffer.BlockCopy(ByteObjectValue, 0, Buffer, Pos, ByteObjectValue.Length);
            Pos += ByteObjectValue.Length;
            return Buffer;
        }

        /// <summary>
        /// Puts the length bytes at the front of B, ahead of any content already in it. Any length
        /// under 256 becomes one byte, so 6 gives 0x06.
        /// </summary>
        private void AddSNMPLength (ref ArrayList B,int Len)
        {
            int i = 0;
            
            B.Insert(i++,(byte)(Len & 0xff));
            Len = Len >> 8;

	        while (Len!=0)
	        {
		        B.Insert(i++,(byte)(Len & 0xff));
		        Len = Len >> 8;
	        }
            if (i > 1) B.Insert(0, (byte)(B.Count | 0x80));
            return;
        }


        /// <summary>
        /// The value is stored big-endian in two's complement with the fewest bytes that keep
        /// its sign, so 200 encodes as 0x00 0xC8.
        /// </summary>
        private byte[] SNMPInteger (long Val)
        {
            // Bytes are taken from the low end and inserted at the front. The loop stops once the
            // remaining value is only sign bits that the top byte already shows: 0 gives 00, -1
            // gives FF, 127 gives 7F and 128 gives 00 80.
            ArrayList B = new ArrayList();
            do
            {
                B.Insert(0, (byte)(Val & 0xff));
                Val = Val >> 8;
            } while (!((Val == 0 && ((byte)B[0] & 0x80) == 0) || (Val == -1 && ((byte)B[0] & 0x80) != 0)));
	        // The result is tag 0x02, then the length, then the value, so 200 becomes 02 02 00 C8.
	        AddSNMPLength(ref B,B.Count);
	        byte[] Buffer = new byte[B.Count + 1];
            int Pos = 0;
            Buffer[Pos++] = 0x02;
            for (int i = 0; i < B.Count; i++) Buffer[Pos++] = (byte)B[i];
            return Buffer;
        }

        /// <summary>
        /// Writes tag 0x04, the length and the ASCII bytes, so "public" gives 04 06 and six bytes.
        /// Val must not be null, since its length is read first, and characters outside ASCII
        /// become '?'.
        /// </summary>
        private byte[] SNMPString (string Val)
        {
            ArrayList B = new ArrayList();
	        AddSNMPLength(ref B,Val.Length);
	        byte[] Buffer = new byte[B.Count + 1 + Val.Length];
            int Pos = 0;
            Buffer[Pos++] = 0x04;
            for (int i=0;i<B.Count;i++) Buffer[Pos++] = (byte)B[i];
            System.Buffer.BlockCopy(Encoding.ASCII.GetBytes(Val),0,Buffer,Pos,Val.Length);	
	        return Buffer;
        }


        /// <summary>
        /// Returns the fixed two bytes 05 00.
        /// </summary>
        private byte[] SNMPNull ()
        {
	        byte[] Buffer = new byte[2];
            Buffer[0] = 0x05;
            Buffer[1] = 0x00;
	        return Buffer;
        }

        /// <summary>
        /// Value encoded as its ValueType; the types that the reply parser reads as integers are
        /// encoded as integers under their own tag.
        /// </summary>
        private byte[] SNMPValue ()
        {
            // ValueType must match what Value holds: the listed cases convert Value to a string
            // first, and all other types convert it to a long, or read a TimeSpan's ticks.
            switch (ValueType)
            {
                case SnmpType.Null:
                    return SNMPNull();
                case SnmpType.OctetString:
                    return SNMPString(Convert.ToString(Value));
                case SnmpType.ObjectIdentifier:
                    return SNMPObjectID(Convert.ToString(Value));
                case SnmpType.IPAddress:
                    byte[] Address = System.Net.IPAddress.Parse(Convert.ToString(Value)).GetAddressBytes();
                    return new byte[] { (byte)SnmpType.IPAddress, (byte)Address.Length }.Concat(Address).ToArray();
            }
            // TimeTicks are read as a TimeSpan; 100000 TimeSpan ticks make one hundredth of a second.
            byte[] Buffer = SNMPInteger(Value is TimeSpan ? ((TimeSpan)Value).Ticks / 100000 : Convert.ToInt64(Value));
            // The integer encoder writes tag 0x02, which is overwritten here with the real type
            // tag such as Counter32 or Gauge.
            Buffer[0] = (byte)ValueType;
            return Buffer;
        }

        private byte[] SNMPObjectID (string Val)
        {
	        if (Val.StartsWith("1.3")) Val = "43" + Val.Substring(3);
            ArrayList B = new ArrayList();
	        string [] ID = Val.Split('.');
	        int Pos=0;

            int i;
	        // Each arc is written in base 128, most significant group first, with the high bit set
	        // on every byte but the last: 1 gives 01 and 300 gives 82 2C.
	        for (int j=0;j<ID.Length;j++)
	        {
                i = Convert.ToInt32 (ID [j]);
		        B.Insert(Pos,(byte)(i & 0x7f));
		        i = i >> 7;
		        while (i!=0)
		        {
			        B.Insert(Pos,(byte)((i & 0x7f)|0x80));
			        i = i >> 7;
		        }
                // Pos marks the end of the bytes written for earlier arcs, and each new arc's
                // groups are inserted there so its higher groups come first.
                Pos = B.Count;
	        }
	        AddSNMPLength(ref B,B.Count);
	        byte[] Buffer = new byte[B.Count+1];
            Pos = 0;
            Buffer[Pos++] = 0x06;
            for (int j = 0; j < B.Count; j++) Buffer[Pos++] = (byte)B[j];
	        return Buffer;
        }


        /// <summary>
        /// Writes only a tag and length header, and the caller places the contents after it. It is
        /// used with 0x30 for sequences and with the PDU type as the tag.
        /// </summary>
        private byte[] SNMPSequence (long Tag,int Len)
        {
            ArrayList B = new ArrayList();
	        AddSNMPLength (ref B,Len);
	        byte[] Buffer = new byte[B.Count+1];
            int Pos = 0;
            Buffer[Pos++] = (byte)Tag;
            for (int i = 0; i < B.Count; i++) Buffer[Pos++] = (byte)B[i];
	        return Buffer;
        }

        /// <summary>
        /// A first byte above 0x80 gives, in its low seven bits, how many big-endian length bytes
        /// follow, so 82 01 2C gives 300. Any other first byte is the length itself.
        /// </summary>
        private int GetSNMPLength(ref byte[] Packet,ref int Pos)
        {
	        int Len = Packet[Pos++];
	        if (Len > 0x80)
	        {
		        int LenOfLen = Len & 0x7f;
		        Len=0;
		        for (int i=0;i<LenOfLen;i++)
			        Len = (Len << 8) + Packet[Pos++];
	        }
	        return Len;
        }

        private long GetSNMPInteger(ref byte[] Packet,ref int Pos)
        {
	        // Only the plain Integer tag is accepted; other integer-like types use the overload
	        // that takes a tag.
	        if (Packet[Pos++] != (byte)SnmpType.Integer) throw new Exception("ASN.1 Integer expected.");
            int Len = GetSNMPLength(ref Packet,ref Pos);
            
	        long Val = 0;
	        // The value is sign-extended from its first byte. Lengths over 8 bytes overflow the long.
	        if (Len > 0 && (Packet[Pos] & 0x80) != 0) Val = -1;
	        for (int i=0;i<Len;i++)
		        Val = (Val << 8) + Packet[Pos++];

	        return Val;
        }

        private long GetSNMPInteger(ref byte[] Packet,ref int Pos,int Tag)
        {
	        // Reads like the overload above, but with the caller's tag and no sign extension, so
	        // 00 FF FF FF FF gives 4294967295 and a lone FF gives 255.
	        if (Packet[Pos++] != Tag) throw new Exception("ASN.1 Integer "+String.Format("0x{0:x}",Tag)+" expected.");
            int Len = GetSNMPLength(ref Packet,ref Pos);

	        long Val = 0;
	        for (int i=0;i<Len;i++)
		        Val = (Val << 8) + Packet[Pos++];

	        return Val;
        }

        private string GetSNMPString(ref byte[] Packet,ref int Pos)
        {
	        if (Packet[Pos++] != (byte)SnmpType.OctetString) throw new Exception("ASN.1 String expected.");
	        int Len = GetSNMPLength(ref Packet,ref Pos);

            // Contents that start like a date-and-time value are returned as "year-MM-dd
            // HH:mm:ss.f" text, where f is the eighth byte, unpadded. That means a two-byte year
            // between 1991 and 2019, a month below 13 and a day below 32. A read past the array
            // end here is caught and falls back to plain decoding.
            try
            {
                int y = Packet[Pos] * 256 + Packet[Pos + 1];
                int mon = Packet[Pos + 2];
                int d = Packet[Pos + 3];
                if (y < 2020 && y > 1990 && mon < 13 && d < 32)
                {
                    int h = Packet[Pos + 4];
                    int m = Packet[Pos + 5];
                    int s = Packet[Pos + 6];
                    int f = Packet[Pos + 7];
                    string Out = y + "-" + (mon < 10 ? "0" : "") + mon + "-" + (d < 10 ? "0" : "") + d + " " + (h < 10 ? "0" : "") + h + ":" + (m < 10 ? "0" : "") + m + ":" + (s < 10 ? "0" : "") + s + "." + f;
                    Pos += Len;
                    return Out;                    
                }
            }
            catch { ;}


            string Val = "";
            // Values of up to 8 bytes with a byte below 32 anywhere but the last position are
            // shown as dash-separated hex, so 00 1A 2B gives "00-1A-2B". The last byte is not
            // checked, so text that ends in one control byte still decodes as text.
            if (Len <= 8)
            {
                for (int i = Pos; i < Pos + Len - 1; i++)
                    if (Packet[i] < 32)
                    {
                        Val = BitConverter.ToString(Packet, Pos, Len);
                        break;
                    }
            }
            // Everything else, including empty contents, is decoded as ASCII.
            if (Val == "") Val = System.Text.Encoding.ASCII.GetString(Packet,Pos,Len);
            Pos += Len;
	        return Val;
        }

        /// <summary>
        /// Skips the tag and the single length byte and returns an empty string.
        /// </summary>
        private string GetSNMPNull(ref byte[] Packet,ref int Pos)
        {
	        if (Packet[Pos++] != (byte)SnmpType.Null) throw new Exception("ASN.1 Null expected.");
	        Pos++;
            return "";
	
        }

        private string GetSNMPObjectID(ref byte[] Packet,ref int Pos)
        {
	        if (Packet[Pos++] != (byte)SnmpType.ObjectIdentifier) throw new Exception("ASN.1 ObjectID expected.");
	        int Len = GetSNMPLength(ref Packet,ref Pos);
	        string Val = "";
	        for (int i=Pos;i<Pos+Len;i++)
	        {
                int Num = 0;
                while (true)
                {
                    int b = Packet[i];
                    Num = ((Num << 7) + (b & 0x7f));
                    if (b > 0x7f) i++;
                    else break;
                }
		        if (Val!="") Val = Val+".";
		        Val = Val+Num;
	        }
	        if (Val.StartsWith("43")) Val = "1.3"+Val.Substring(2);
	        Pos=Pos+Len;
	        return Val;
        }

        /// <summary>
        /// Consumes the tag and length and returns the contents length. Pos is left at the start of
        /// the contents, so the next reader goes into them.
        /// </summary>
        private int GetSNMPSequence(ref byte[] Packet,ref int Pos,int Tag)
        {
	        if (Packet[Pos++] != Tag) throw new Exception("ASN.1 "+String.Format("0x{0:x}",Tag)+" expected.");
	        return GetSNMPLength(ref Packet,ref Pos);
        }

        private string GetSNMPIPAddress(ref byte[] Packet,ref int Pos)
        {
	        if (Packet[Pos++] != (int)SnmpType.IPAddress) throw new Exception("ASN.1 IPAddress expected.");
	        int Len = GetSNMPLength(ref Packet,ref Pos);
	        string Val = "";
	        for (int i=0;i<Len;i++)
	        {
		        if (Val!="") Val = Val+".";
		        Val = Val+Packet[Pos++];
	        }
	        return Val;
        }


        /// <summary>
        /// Skips the tag without checking it, then returns the contents as dash-separated hex.
        /// </summary>
        private string GetSNMPBinary(ref byte[] Packet,ref int Pos)
        {
            Pos++;
	        int Len = GetSNMPLength(ref Packet,ref Pos);
            string Val = BitConverter.ToString(Packet, Pos, Len);
            Pos += Len;
	        return Val;
        }


    }
}
