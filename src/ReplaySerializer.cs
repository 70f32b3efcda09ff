/*
 * Converts replay data between records of ten floats-based values and flat byte arrays, and
 * between bytes and hex text. Each record becomes one fixed 140-byte block: a position then a
 * rotation for the main pair, then the FL, FR, BL and BR pairs in that order. The reader walks a
 * MemoryStream block by block and rebuilds records through Assign, so the writers and the reader
 * must keep the same field order. All float conversion goes through BitConverter, so bytes follow
 * the running platform's byte order.
 */
using UnityEngine;
using System;
using System.IO;

/// <summary>
/// One replay sample: five position/rotation pairs, p/r plus the FL, FR, BL and BR pairs, all
/// public so the serializer reads them directly.
/// </summary>
public class ReplayObject
{
    public Vector3 p, pFL, pFR, pBL, pBR;
	public Quaternion r, rFL, rFR, rBL, rBR;
	
	/// <summary>
	/// Parameters alternate position then rotation for each pair, the same order the bytes use, so
	/// the reader can pass its decoded values straight through.
	/// </summary>
	public void Assign( 
		Vector3 p, Quaternion r, 
		Vector3 pFL, Quaternion rFL, 
		Vector3 pFR, Quaternion rFR, 
		Vector3 pBL, Quaternion rBL, 
		Vector3 pBR, Quaternion rBR )
    {
        this.p = p;
		this.r = r;
		this.pFL = pFL;
		this.rFL = rFL;
		this.pFR = pFR;
		this.rFR = rFR;
		this.pBL = pBL;
		this.rBL = rBL;
		this.pBR = pBR;
		this.rBR = rBR;
    }
}

/// <summary>
/// Only static helpers; no instance state is kept, so nothing needs the component to be attached
/// for these calls to work.
/// </summary>
public class ReplaySerializer : MonoBehaviour {
	

	/// <summary>
	/// Writes each byte as two lowercase hex digits, padding single digits, e.g. {10, 255} gives
	/// "0aff"; an empty array gives an empty string.
	/// </summary>
	public static string ByteArrayToHexString(byte[] input)
	{
		string str = "";
		for (int i=0; i < input.Length; i++)
		{
			str += Convert.ToString(input[i], 16).PadLeft(2, '0');
		}
		return str;
	}

	/// <summary>
	/// Reads two characters per byte, so an odd trailing character is dropped, e.g. "0aff1" gives
	/// {10, 255}; a non-hex pair makes Convert.ToByte throw FormatException.
	/// </summary>
	public static byte[] HexStringToByteArray(string input)
	{
		byte[] array = new byte[input.Length / 2];
		for (int i=0; i < array.Length; i++)
		{
			array[i] = Convert.ToByte(input.Substring(i * 2, 2), 16);
		}
		return array;
	}
	
	/// <summary>
	/// Decodes the whole array by delegating with offset 0 and the full length.
	/// </summary>
	public static ReplayObject[] ReplayObjectArrayFromByteArray(byte[] input)
	{
		return ReplayObjectArrayFromByteArray(input, 0, input.Length);	
	}
	
	/// <summary>
	/// Decodes count bytes starting at offset into as many whole 140-byte records as fit.
	/// </summary>
	public static ReplayObject[] ReplayObjectArrayFromByteArray(byte[] input, int offset, int count)
	{
		// The stream covers only the requested slice, so reads start at offset and stop at offset
		// + count; an out-of-range offset or count makes the constructor throw.
		MemoryStream ms = new MemoryStream(input, offset, count);

        ReplayObject cur;
        Vector3 pp, pFL, pFR, pBL, pBR;
        Quaternion rr, rFL, rFR, rBL, rBR;

        // Four scratch buffers are reused for every component; each is filled by one Read and then
        // turned into a float, so a value must be converted before the next read into the same
        // buffer.
        byte[] bX = new byte[4];
        byte[] bY = new byte[4];
        byte[] bZ = new byte[4];
        byte[] bW = new byte[4];

        // 140 = 5 pairs × (3 + 4) floats × 4 bytes. Integer division drops a partial tail, e.g.
        // count 300 gives 2 records and ignores the last 20 bytes; count below 140 gives an empty
        // array.
        int nElements = count / 140;
        
        ReplayObject[] val = new ReplayObject[nElements];

        for(int i=0; i<nElements; i++)
        {
            cur = new ReplayObject();
            // Main position x, y, z come first in each block.
            ms.Read(bX, 0, 4);
            ms.Read(bY, 0, 4);
            ms.Read(bZ, 0, 4);

            pp = new Vector3(
                 BitConverter.ToSingle(bX, 0),
                 BitConverter.ToSingle(bY, 0),
                 BitConverter.ToSingle(bZ, 0));

            // Main rotation follows as x, y, z, w, the argument order of the Quaternion
            // constructor and the order the writers emit.
            ms.Read(bX, 0, 4);
            ms.Read(bY, 0, 4);
            ms.Read(bZ, 0, 4);
            ms.Read(bW, 0, 4);

            rr = new Quaternion(
                 BitConverter.ToSingle(bX, 0),
                 BitConverter.ToSingle(bY, 0),
                 BitConverter.ToSingle(bZ, 0),
				 BitConverter.ToSingle(bW, 0));


            // The FL, FR, BL and BR pairs repeat the same 12-byte position and 16-byte rotation
            // pattern, in the same order the writers use.
            ms.Read(bX, 0, 4);
            ms.Read(bY, 0, 4);
            ms.Read(bZ, 0, 4);

            pFL = new Vector3(
                 BitConverter.ToSingle(bX, 0),
                 BitConverter.ToSingle(bY, 0),
                 BitConverter.ToSingle(bZ, 0));

            ms.Read(bX, 0, 4);
            ms.Read(bY, 0, 4);
            ms.Read(bZ, 0, 4);
            ms.Read(bW, 0, 4);

            rFL = new Quaternion(
                 BitConverter.ToSingle(bX, 0),
                 BitConverter.ToSingle(bY, 0),
                 BitConverter.ToSingle(bZ, 0),
				 BitConverter.ToSingle(bW, 0));


            ms.Read(bX, 0, 4);
            ms.Read(bY, 0, 4);
            ms.Read(bZ, 0, 4);

            pFR = new Vector3(
                 BitConverter.ToSingle(bX, 0),
                 BitConverter.ToSingle(bY, 0),
                 BitConverter.ToSingle(bZ, 0));

            ms.Read(bX, 0, 4);
            ms.Read(bY, 0, 4);
            ms.Read(bZ, 0, 4);
            ms.Read(bW, 0, 4);

            rFR = new Quaternion(
                 BitConverter.ToSingle(bX, 0),
                 BitConverter.ToSingle(bY, 0),
                 BitConverter.ToSingle(bZ, 0),
				 BitConverter.ToSingle(bW, 0));


            ms.Read(bX, 0, 4);
            ms.Read(bY, 0, 4);
            ms.Read(bZ, 0, 4);

            pBL = new Vector3(
                 BitConverter.ToSingle(bX, 0),
                 BitConverter.ToSingle(bY, 0),
                 BitConverter.ToSingle(bZ, 0));

            ms.Read(bX, 0, 4);
            ms.Read(bY, 0, 4);
            ms.Read(bZ, 0, 4);
            ms.Read(bW, 0, 4);

            rBL = new Quaternion(
                 BitConverter.ToSingle(bX, 0),
                 BitConverter.ToSingle(bY, 0),
                 BitConverter.ToSingle(bZ, 0),
				 BitConverter.ToSingle(bW, 0));


            ms.Read(bX, 0, 4);
            ms.Read(bY, 0, 4);
            ms.Read(bZ, 0, 4);

            pBR = new Vector3(
                 BitConverter.ToSingle(bX, 0),
                 BitConverter.ToSingle(bY, 0),
                 BitConverter.ToSingle(bZ, 0));

            ms.Read(bX, 0, 4);
            ms.Read(bY, 0, 4);
            ms.Read(bZ, 0, 4);
            ms.Read(bW, 0, 4);

            rBR = new Quaternion(
                 BitConverter.ToSingle(bX, 0),
                 BitConverter.ToSingle(bY, 0),
                 BitConverter.ToSingle(bZ, 0),
				 BitConverter.ToSingle(bW, 0));

            // Arguments go in the Assign order, interleaving each position with its rotation.
            cur.Assign(pp, rr, pFL, rFL, pFR, rFR, pBL, rBL, pBR, rBR);

            val[i] = cur;
        }

        return val;
	}
	
	/// <summary>
	/// Concatenates one 140-byte block per record, so n records give 140 × n bytes; a null array or
	/// null element throws NullReferenceException.
	/// </summary>
	public static byte[] ReplayObjectArrayToByteArray(ReplayObject[] msg)
	{
		MemoryStream ms = new MemoryStream(); 
        for (int i = 0; i < msg.Length; i++)
        {
            // GetBytes on a float always returns exactly 4 bytes, so writing 4 copies the whole
            // value.
            ms.Write(BitConverter.GetBytes(msg[i].p.x), 0, 4);
            ms.Write(BitConverter.GetBytes(msg[i].p.y), 0, 4);
            ms.Write(BitConverter.GetBytes(msg[i].p.z), 0, 4);

            ms.Write(BitConverter.GetBytes(msg[i].r.x), 0, 4);
            ms.Write(BitConverter.GetBytes(msg[i].r.y), 0, 4);
            ms.Write(BitConverter.GetBytes(msg[i].r.z), 0, 4);
			ms.Write(BitConverter.GetBytes(msg[i].r.w), 0, 4);


            ms.Write(BitConverter.GetBytes(msg[i].pFL.x), 0, 4);
            ms.Write(BitConverter.GetBytes(msg[i].pFL.y), 0, 4);
            ms.Write(BitConverter.GetBytes(msg[i].pFL.z), 0, 4);

            ms.Write(BitConverter.GetBytes(msg[i].rFL.x), 0, 4);
            ms.Write(BitConverter.GetBytes(msg[i].rFL.y), 0, 4);
            ms.Write(BitConverter.GetBytes(msg[i].rFL.z), 0, 4);
            ms.Write(BitConverter.GetBytes(msg[i].rFL.w), 0, 4);
            
            ms.Write(BitConverter.GetBytes(msg[i].pFR.x), 0, 4);
            ms.Write(BitConverter.GetBytes(msg[i].pFR.y), 0, 4);
            ms.Write(BitConverter.GetBytes(msg[i].pFR.z), 0, 4);

            ms.Write(BitConverter.GetBytes(msg[i].rFR.x), 0, 4);
            ms.Write(BitConverter.GetBytes(msg[i].rFR.y), 0, 4);
            ms.Write(BitConverter.GetBytes(msg[i].rFR.z), 0, 4);
            ms.Write(BitConverter.GetBytes(msg[i].rFR.w), 0, 4);

            ms.Write(BitConverter.GetBytes(msg[i].pBL.x), 0, 4);
            ms.Write(BitConverter.GetBytes(msg[i].pBL.y), 0, 4);
            ms.Write(BitConverter.GetBytes(msg[i].pBL.z), 0, 4);

            ms.Write(BitConverter.GetBytes(msg[i].rBL.x), 0, 4);
            ms.Write(BitConverter.GetBytes(msg[i].rBL.y), 0, 4);
            ms.Write(BitConverter.GetBytes(msg[i].rBL.z), 0, 4);
            ms.Write(BitConverter.GetBytes(msg[i].rBL.w), 0, 4);
            
            ms.Write(BitConverter.GetBytes(msg[i].pBR.x), 0, 4);
            ms.Write(BitConverter.GetBytes(msg[i].pBR.y), 0, 4);
            ms.Write(BitConverter.GetBytes(msg[i].pBR.z), 0, 4);

            ms.Write(BitConverter.GetBytes(msg[i].rBR.x), 0, 4);
            ms.Write(BitConverter.GetBytes(msg[i].rBR.y), 0, 4);
            ms.Write(BitConverter.GetBytes(msg[i].rBR.z), 0, 4);
            ms.Write(BitConverter.GetBytes(msg[i].rBR.w), 0, 4);
        }
		
		// ToArray returns just the bytes written, not the stream's larger internal buffer.
		return ms.ToArray();
	}

    /// <summary>
    /// Same 140-byte layout for a single record; its output equals one block of the array form, so
    /// it can be decoded by ReplayObjectArrayFromByteArray.
    /// </summary>
    public static byte[] ReplayObjectToByteArray(ReplayObject msg)
    {
        MemoryStream ms = new MemoryStream();
        ms.Write(BitConverter.GetBytes(msg.p.x), 0, 4);
        ms.Write(BitConverter.GetBytes(msg.p.y), 0, 4);
        ms.Write(BitConverter.GetBytes(msg.p.z), 0, 4);

        ms.Write(BitConverter.GetBytes(msg.r.x), 0, 4);
        ms.Write(BitConverter.GetBytes(msg.r.y), 0, 4);
        ms.Write(BitConverter.GetBytes(msg.r.z), 0, 4);
        ms.Write(BitConverter.GetBytes(msg.r.w), 0, 4);


        ms.Write(BitConverter.GetBytes(msg.pFL.x), 0, 4);
        ms.Write(BitConverter.GetBytes(msg.pFL.y), 0, 4);
        ms.Write(BitConverter.GetBytes(msg.pFL.z), 0, 4);

        ms.Write(BitConverter.GetBytes(msg.rFL.x), 0, 4);
        ms.Write(BitConverter.GetBytes(msg.rFL.y), 0, 4);
        ms.Write(BitConverter.GetBytes(msg.rFL.z), 0, 4);
        ms.Write(BitConverter.GetBytes(msg.rFL.w), 0, 4);

        ms.Write(BitConverter.GetBytes(msg.pFR.x), 0, 4);
        ms.Write(BitConverter.GetBytes(msg.pFR.y), 0, 4);
        ms.Write(BitConverter.GetBytes(msg.pFR.z), 0, 4);

        ms.Write(BitConverter.GetBytes(msg.rFR.x), 0, 4);
        ms.Write(BitConverter.GetBytes(msg.rFR.y), 0, 4);
        ms.Write(BitConverter.GetBytes(msg.rFR.z), 0, 4);
        ms.Write(BitConverter.GetBytes(msg.rFR.w), 0, 4);

        ms.Write(BitConverter.GetBytes(msg.pBL.x), 0, 4);
        ms.Write(BitConverter.GetBytes(msg.pBL.y), 0, 4);
        ms.Write(BitConverter.GetBytes(msg.pBL.z), 0, 4);

        ms.Write(BitConverter.GetBytes(msg.rBL.x), 0, 4);
        ms.Write(BitConverter.GetBytes(msg.rBL.y), 0, 4);
        ms.Write(BitConverter.GetBytes(msg.rBL.z), 0, 4);
        ms.Write(BitConverter.GetBytes(msg.rBL.w), 0, 4);

        ms.Write(BitConverter.GetBytes(msg.pBR.x), 0, 4);
        ms.Write(BitConverter.GetBytes(msg.pBR.y), 0, 4);
        ms.Write(BitConverter.GetBytes(msg.pBR.z), 0, 4);

        ms.Write(BitConverter.GetBytes(msg.rBR.x), 0, 4);
        ms.Write(BitConverter.GetBytes(msg.rBR.y), 0, 4);
        ms.Write(BitConverter.GetBytes(msg.rBR.z), 0, 4);
        ms.Write(BitConverter.GetBytes(msg.rBR.w), 0, 4);

        return ms.ToArray();
    }
}
