/*
 * Fills a Series_ record from the command line, marshals it into a byte array the size of its
 * unmanaged layout, reads that array back into a new record and prints the recovered operator,
 * object and values.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using Structurs;

// Usage: dotnet run --project example -- OPERATOR OBJECT VALUE [VALUE ...]
var series = new StructConst.Series_();
// Each array field gets exactly its declared length before marshaling, since an array of another
// length is rejected.
series.Measure.Code = new Int32[StructConst.MAX_SERIES];
series.Measure.Real = new Single[StructConst.MAX_SERIES];
series.Measure.ADC = new Byte[StructConst.SAMPLES * StructConst.MAX_SERIES];
series.Measure.Validate = new Byte[StructConst.MAX_SERIES];
series.Measure.Angle = new Byte[StructConst.MAX_SERIES];
series.SystemSet.Serial = new Byte[11];
series.Probe_Param.Name = new Byte[11];
series.Probe_Param.Serial = new Byte[11];
// PadRight fills to 512 chars with NULs but does not cut a longer argument.
series.Operator = args[0].PadRight(512, '\0').ToCharArray();
series.Object = args[1].PadRight(512, '\0').ToCharArray();
var values = args.Skip(2).Select(a => Single.Parse(a, CultureInfo.InvariantCulture)).ToArray();
// More than MAX_SERIES values do not fit, and CopyTo throws.
values.CopyTo(series.Measure.Real, 0);
series.Measure.N = values.Length;

int size = Marshal.SizeOf<StructConst.Series_>();
var bytes = new byte[size];
IntPtr ptr = Marshal.AllocHGlobal(size);
Marshal.StructureToPtr(series, ptr, false);
Marshal.Copy(ptr, bytes, 0, size);
Marshal.FreeHGlobal(ptr);

// Pinned so the array's address stays fixed while PtrToStructure reads from it.
var handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
var back = Marshal.PtrToStructure<StructConst.Series_>(handle.AddrOfPinnedObject());
handle.Free();
Console.WriteLine($"Series_: {bytes.Length} bytes");
Console.WriteLine($"Operator: {new string(back.Operator).TrimEnd('\0')}");
Console.WriteLine($"Object: {new string(back.Object).TrimEnd('\0')}");
Console.WriteLine($"N: {back.Measure.N}");
Console.WriteLine("Values: " + string.Join(" ", back.Measure.Real.Take(back.Measure.N)
    .Select(v => v.ToString(CultureInfo.InvariantCulture))));
