/*
 * Checks that the instrument records marshal to fixed sizes and field offsets, survive a trip to
 * bytes and back, share a common prefix between Series_ and Config_, and reject arrays of the
 * wrong length. ToBytes and FromBytes copy through unmanaged memory that is freed in finally even
 * when marshaling throws, and the New helpers allocate every array field at its declared length so
 * the records can be marshaled at all.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Structurs;
using Xunit;

public class StructConstTests
{
    // Converts the way a caller does: StructureToPtr / PtrToStructure through unmanaged memory.
    static byte[] ToBytes<T>(T value) where T : struct
    {
        int size = Marshal.SizeOf<T>();
        IntPtr ptr = Marshal.AllocHGlobal(size);
        try
        {
            Marshal.StructureToPtr(value, ptr, false);
            var bytes = new byte[size];
            Marshal.Copy(ptr, bytes, 0, size);
            return bytes;
        }
        finally { Marshal.FreeHGlobal(ptr); }
    }

    static T FromBytes<T>(byte[] bytes) where T : struct
    {
        // The bytes go into unmanaged memory first because PtrToStructure reads from a pointer,
        // not from a managed array.
        IntPtr ptr = Marshal.AllocHGlobal(bytes.Length);
        try
        {
            Marshal.Copy(bytes, 0, ptr, bytes.Length);
            return Marshal.PtrToStructure<T>(ptr);
        }
        finally { Marshal.FreeHGlobal(ptr); }
    }

    /// <summary>
    /// ADC holds SAMPLES entries for each of the MAX_SERIES positions, so its length is their
    /// product.
    /// </summary>
    static StructConst._Measure NewMeasure() => new StructConst._Measure
    {
        Code = new Int32[StructConst.MAX_SERIES],
        Real = new Single[StructConst.MAX_SERIES],
        ADC = new Byte[StructConst.SAMPLES * StructConst.MAX_SERIES],
        Validate = new Byte[StructConst.MAX_SERIES],
        Angle = new Byte[StructConst.MAX_SERIES],
    };

    static StructConst.Param NewParam() => new StructConst.Param { Name = new Byte[11], Serial = new Byte[11] };

    static StructConst.SYS_ NewSys() => new StructConst.SYS_ { Serial = new Byte[11] };

    [Fact]
    public void Records_have_the_instrument_layout()
    {
        Assert.Equal(32, Marshal.SizeOf<StructConst._Polynom>());
        Assert.Equal(40, Marshal.SizeOf<StructConst.LISTBOX>());
        Assert.Equal(10, (int)Marshal.OffsetOf<StructConst.LISTBOX>("list"));
        Assert.Equal(82, Marshal.SizeOf<StructConst.Palette_>());
        Assert.Equal(2712, Marshal.SizeOf<StructConst.Param>());
        // CRC sits after 11 + 11 + 1 bytes and one 32-byte _Polynom per MAX_NUMB_POLINOMS entry,
        // 32 being the _Polynom size asserted above.
        Assert.Equal(11 + 11 + 1 + StructConst.MAX_NUMB_POLINOMS * 32, (int)Marshal.OffsetOf<StructConst.Param>("CRC"));
        Assert.Equal(651, Marshal.SizeOf<StructConst.SYS_>());
        Assert.Equal(22041, Marshal.SizeOf<StructConst._Measure>());
        Assert.Equal(23058, Marshal.SizeOf<StructConst.Config_>());
        Assert.Equal(27572, Marshal.SizeOf<StructConst.Series_>());
    }

    [Fact]
    public void Series_converts_to_bytes_and_back()
    {
        var series = new StructConst.Series_
        {
            Measure = NewMeasure(),
            SystemSet = NewSys(),
            Probe_Param = NewParam(),
            Operator = "Иванов И. И.".PadRight(512, '\0').ToCharArray(),
            Object = "Вал № 12".PadRight(512, '\0').ToCharArray(),
        };
        // The negative code checks that signed Int32 values keep their sign through the byte copy.
        series.Measure.Code[0] = 1200; series.Measure.Code[1] = 1250; series.Measure.Code[2] = -7;
        series.Measure.Real[0] = 45.5f; series.Measure.Real[1] = 46.1f; series.Measure.Real[2] = 44.9f;
        series.Measure.N = 3;
        series.Probe_Param.Type_Probe = StructConst.UCI;
        series.Probe_Param.CRC = 0xA5;

        var back = FromBytes<StructConst.Series_>(ToBytes(series));

        Assert.Equal("Иванов И. И.", new string(back.Operator).TrimEnd('\0'));
        Assert.Equal("Вал № 12", new string(back.Object).TrimEnd('\0'));
        Assert.Equal(3, back.Measure.N);
        Assert.Equal(new[] { 1200, 1250, -7 }, back.Measure.Code.Take(3));
        Assert.Equal(new[] { 45.5f, 46.1f, 44.9f }, back.Measure.Real.Take(3));
        Assert.Equal(StructConst.UCI, back.Probe_Param.Type_Probe);
        Assert.Equal(0xA5, back.Probe_Param.CRC);

        // Bytes as the instrument sends them, private fields (Param.Polynom, SYS_'s list boxes) included.
        var sent = Enumerable.Range(0, Marshal.SizeOf<StructConst.Series_>()).Select(i => (byte)(i * 7 + i / 251)).ToArray();
        // Going from bytes to a record and back to bytes must return the same array, so no field
        // is dropped or rewritten on either pass.
        Assert.Equal(sent, ToBytes(FromBytes<StructConst.Series_>(sent)));
    }

    [Fact]
    public void Series_begins_with_the_bytes_of_a_Config_()
    {
        var measure = NewMeasure();
        measure.Real[0] = 61.2f; measure.N = 1;
        var sys = NewSys();
        sys.Serial[0] = 0x31;
        // Distinct values in several LISTBOX fields make any shift in field order or offset show
        // up as a byte mismatch.
        var scale = new StructConst.LISTBOX { left = 3, top = 4, list = StructConst.HRC, sel_num = StructConst.HV };
        var stat = new StructConst.LISTBOX { pos = 2, lang = StructConst.LANG, ID = 9 };
        var mat = new StructConst.LISTBOX { len_list = StructConst.MAX_NUMB_MATERIALS, col_frame = -2 };

        // Config_ gets three palettes, matching the three Palette_ sizes subtracted below.
        var config = ToBytes(new StructConst.Config_
        {
            Measure = measure, SystemSet = sys, ListScale = scale, ListStat = stat, ListMat = mat,
            Palette = new StructConst.Palette_[3],
        });
        var series = ToBytes(new StructConst.Series_
        {
            Measure = measure, SystemSet = sys, ListScale = scale, ListStat = stat, ListMat = mat,
            Probe_Param = NewParam(), Operator = new Char[512], Object = new Char[512],
        });

        // With the asserted sizes this is 23058 - 3 * 82 = 22812, so the palettes close Config_
        // and everything before them must match the start of Series_ byte for byte.
        int common = Marshal.SizeOf<StructConst.Config_>() - 3 * Marshal.SizeOf<StructConst.Palette_>();
        Assert.Equal(config.Take(common), series.Take(common));
    }

    [Fact]
    public void Array_of_another_length_than_its_SizeConst_throws()
    {
        var param = NewParam();
        param.Name = new Byte[3];
        // A 3-byte Name, against the 11 bytes NewParam gives it, makes StructureToPtr throw.
        Assert.Throws<ArgumentException>(() => ToBytes(param));
    }
}
