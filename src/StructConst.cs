/*
 * Defines the byte-exact layouts of records that are copied between managed structs and raw memory
 * or byte buffers. Every struct is Sequential with Pack = 1, so fields follow one another with no
 * padding, and each fixed array gets its marshalled size from SizeConst rather than from the
 * managed array's length. The constants at the top set those sizes. Config_ and Series_ embed
 * _Measure, SYS_, LISTBOX, Param and Palette_ by value, so resizing or reordering any nested field
 * moves every offset after it in both outer records.
 */
using System;
using System.Runtime.InteropServices;

namespace Structurs
{
    /// <summary>
    /// The class holds constants, one static field and nested struct types.
    /// </summary>
    internal class StructConst
    {
        /// <summary>
        /// SAMPLES and MAX_SERIES together size _Measure.ADC: 210 * 100 = 21000 bytes, most of each
        /// _Measure.
        /// </summary>
        public const byte SAMPLES = 210;
        /// <summary>
        /// Sets X and Y to 3 elements and U_Koef to MAX_LEN_POLINOM + 1 = 4 elements.
        /// </summary>
        public const byte MAX_LEN_POLINOM = 3;
        /// <summary>
        /// 84 _Polynom entries of 32 bytes each give 2688 bytes inside Param.
        /// </summary>
        public const byte MAX_NUMB_POLINOMS = 84;
        /// <summary>
        /// These three values match the codes listed for Param.Type_Probe.
        /// </summary>
        public const byte NO_PROBE = 0;
        public const byte REBOUND = 1;
        public const byte UCI = 2;
        public const byte MAX_MEASURE = 100;
        /// <summary>
        /// Sizes Code, Real, Validate and Angle in _Measure, and is one factor of ADC.
        /// </summary>
        public const byte MAX_SERIES = 100;
        public const byte MAX_NUMB_SCALES = 100;
        public const byte MAX_NUMB_MATERIALS = 100;
        public const int DISCRET_SCALE = 5;
        /// <summary>
        /// Ten distinct byte codes, 0 through 9.
        /// </summary>
        public const byte HRC = 0;
        public const byte HB = 1;
        public const byte HV = 2;
        public const byte HRB = 3;
        public const byte HS = 4;
        public const byte USER1 = 5;
        public const byte USER2 = 6;
        public const byte USER3 = 7;
        public const byte MPA = 8;
        public const byte HL = 9;
        
        /// <summary>
        /// Static rather than const, so the process shares one value and code can change it at run
        /// time.
        /// </summary>
        public static short LANG = 1;


        #region Структуры таблиц

        /// <summary>
        /// Packed size is 32 bytes: Scale at 0, Mat at 1, X at 2 to 7, Y at 8 to 13, En_User at 14
        /// to 15, U_Koef at 16 to 31.
        /// </summary>
        [Serializable()]
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct _Polynom
        {
            public Byte Scale;

            public Byte Mat;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_LEN_POLINOM)]
            public Int16[] X;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_LEN_POLINOM)]
            public Int16[] Y;

            /// <summary>
            /// Although private, it is still marshalled. Under CharSet.Unicode a Char takes 2
            /// bytes.
            /// </summary>
            private Char En_User;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_LEN_POLINOM + 1)]
            public Single[] U_Koef;
        };

        /// <summary>
        /// Packed size is 11 + 11 + 1 + 2688 + 1 = 2712 bytes.
        /// </summary>
        [Serializable()]
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct Param
        {
            #region Данные прибора
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 11)]
            public Byte[] Name;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 11)]
            public Byte[] Serial;
            #endregion

            #region Данные зонда

            // тип 0 - Нет зонда, 1 - REBOUND, 2 - UCI
            public Byte Type_Probe;

            /// <summary>
            /// Private but still part of the layout. Removing or resizing it moves CRC away from
            /// offset 2711.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_NUMB_POLINOMS)]
            private _Polynom[] Polynom;
            #endregion

            #region Контрольная сумма
            /// <summary>
            /// Last byte of the record, at offset 2711.
            /// </summary>
            public Byte CRC;

            #endregion
        };

        /// <summary>
        /// Packed size is 22041 bytes: Code at 0, Real at 400, ADC from 800 to 21799, the
        /// statistics block from 21800, Validate at 21840, Angle at 21940, and Current_Angle at
        /// 22040.
        /// </summary>
        [Serializable()]
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct _Measure
        {
            #region Измерения

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_SERIES)]
            public Int32[] Code;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_SERIES)]
            public Single[] Real;
            // Оцифровки измерений
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = SAMPLES * MAX_SERIES)]
            public Byte[] ADC;

            #endregion

            #region Статистика

            /// <summary>
            /// The statistics block is ten 4-byte fields, 40 bytes in all, kept in this order.
            /// </summary>
            public Int32 N;

            public Single R;

            public Single Midle;

            public Single S;

            public Single Max;

            public Single Min;

            public Int32 n_Max;

            public Int32 n_Min;

            public Int32 X;

            public Int32 Y;
            #endregion

            #region Структура для спрвки

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_SERIES)]
            public Byte[] Validate;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_SERIES)]
            public Byte[] Angle;
            public Byte Current_Angle;
            #endregion
        };

        /// <summary>
        /// Packed size is 22041 + 651 + 3 * 40 + 3 * 82 = 23058 bytes.
        /// </summary>
        [Serializable()]
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct Config_
        {
            public _Measure Measure;
            public SYS_ SystemSet;
            public LISTBOX ListScale;
            public LISTBOX ListStat;
            public LISTBOX ListMat;
            #region Настройки цветовой палитры
            /// <summary>
            /// Three palettes are stored back to back; each Palette_ is 41 UInt16 values, 82 bytes.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public Palette_[] Palette;
            #endregion
        }

        /// <summary>
        /// Packed size is 40 bytes. Because Pack = 1 adds no padding, the int list sits at odd-free
        /// offset 10, lang at 17 and font at 21, and ID is the last byte, at 39.
        /// </summary>
        [Serializable()]
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct LISTBOX
        {
            public short left;  // Координаты top-left угла
            public short top;
            public short len_hor; // Длина видимой части
            public short whidh_slider; // Ширина слайдера
            public byte pos;
            public byte pos_s;
            public int list;
            public byte counts_view; // Количество видимых пунктов меню
            public byte len_list; // Максимальное количество пунктов в меню
            public byte sel_num;
            public int lang;
            public int font;
            public short col_s;
            public short col_b;
            public short col_e_s;
            public short col_e_b;
            public short col_sel_b;
            public short col_border;
            public short col_frame;
            public byte ID;
        };


        #region Цветовая палитра

        /// <summary>
        /// Declaration order is the byte order, so inserting a color moves every later color and
        /// grows each Config_ by 6 bytes per added field.
        /// </summary>
        [Serializable()]
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct Palette_
        {
            public UInt16 MainMenuBrd;

            public UInt16 MainMenuBack;

            public UInt16 MeasIndCalibr;

            public UInt16 MeasBack;

            public UInt16 MeasBigDigit;

            public UInt16 MeasBrd;

            public UInt16 MeasStatMax;

            public UInt16 MeasStatMin;

            public UInt16 MeasGraphBack;

            public UInt16 MeasStatCur;

            public UInt16 MeasBattary;

            public UInt16 MeasTime;

            public UInt16 MeasCurve;

            public UInt16 MeasXY;

            public UInt16 MeasStatText;
            // ГИСТОГРАММА
            public UInt16 MeasHist;
            // Список лучших результатов
            public UInt16 MeasListBrd1;

            public UInt16 MeasListText;

            public UInt16 MeasListMenuText;

            public UInt16 MeasListSelBack;

            public UInt16 MeasListBack;

            public UInt16 MeasListBrd2;

            // Клавиатура/правка параметров
            public UInt16 KbdStrBack;

            public UInt16 KbdStr;

            public UInt16 KbdLitBack;

            public UInt16 KbdLit;

            public UInt16 SysMemuBrd1;
            public UInt16 SysMemuBrd2;
            public UInt16 SysParamSelBack;
            public UInt16 SysText;
            public UInt16 SysMenuSelBack;
            public UInt16 SysMenuBack;
            public UInt16 SysBack;
            public UInt16 SysMemuText;

            public UInt16 ArcBack;
            public UInt16 ArcTextHead;
            public UInt16 ArcMenuSelBack;
            public UInt16 ArcBar;
            public UInt16 ArcMenuBack;
            public UInt16 ArcMenuText;
            public UInt16 ArcMenuSelText;
        };
        #endregion

        /// <summary>
        /// Packed size is 11 bytes of Serial plus 16 LISTBOX fields of 40 bytes, so 651 bytes.
        /// </summary>
        [Serializable()]
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct SYS_
        {
            #region Общие данные
            // зав. номер прибора 
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 11)]
            public Byte[] Serial;
            #endregion

            #region Часы
            // Часы
            private LISTBOX Hour;

            // Минуты
            private LISTBOX Min;

            // День
            private LISTBOX Day;

            // Месяц
            private LISTBOX Mon;

            // Год
            private LISTBOX Year;
            #endregion

            // Выбор языка интерфейса
            private LISTBOX Lang;

            #region Установки индикатора
            // Выбор фотографий
            private LISTBOX Foto;

            // Выбор яркости
            private LISTBOX Bright;

            // Выбор палитры
            private LISTBOX Palette;
            #endregion

            // Выбор режима звука
            private LISTBOX Sound;

            // Выбор режима измерения
            private LISTBOX Mode_Meas;

            // Выбор уровня громкости
            private LISTBOX Volue;

            // Время автоматического отключения
            private LISTBOX Auto_OFF;

            #region Установки встроенного дефектоскопа
            /// <summary>
            /// These private LISTBOX fields are still marshalled, in order, and each takes 40
            /// bytes.
            /// </summary>
            private LISTBOX Retro;

            // Вспышка
            private LISTBOX Flash;

            private LISTBOX Dopusk;
            #endregion
        };

        /// <summary>
        /// Packed size is 22041 + 651 + 120 + 2712 + 1024 + 1024 = 27572 bytes. Each 512-element
        /// Char array marshals as 1024 bytes under CharSet.Unicode.
        /// </summary>
        [Serializable()]
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct Series_
        {
            /// <summary>
            /// The first five fields have the same types and order as in Config_, so the first
            /// 22812 bytes of both records lay out the same way.
            /// </summary>
            public _Measure Measure;
            public SYS_ SystemSet;
            public LISTBOX ListScale;
            public LISTBOX ListStat;
            public LISTBOX ListMat;
            // Параметры зонда
            public Param Probe_Param;

            // Оператор
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 512)]
            public Char[] Operator;

            // Объект контроля
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 512)]
            public Char[] Object;
        };
        #endregion
    }
}
