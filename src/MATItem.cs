/*
 * Item record with sequential layout, so its fields keep their declared order when marshaled to
 * native code.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
public struct MATItem
{
	public string name;
	public double unitPrice;
	public int quantity;
	public double revenue;
	public string attribute1;
	public string attribute2;
	public string attribute3;
	public string attribute4;
	public string attribute5;
}
