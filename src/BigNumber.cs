/*
 * An idle-game number: a double mantissa times a power of ten. Values below 1e15 keep exponent 0,
 * so whole amounts add and subtract exactly; larger values keep 15 digits in the mantissa. It is a
 * value type: the default is zero and == compares values.
 */
using System;
using System.Globalization;

public struct BigNumber
{
    /// <summary>
    /// With a positive exponent the mantissa's magnitude stays in [1e14, 1e15); with exponent 0,
    /// values below this bound stay unscaled.
    /// </summary>
    private const double LIMIT = 1e15;
    private static readonly string[] UNITS = { "", "K", "M", "B", "T" };

    private readonly double mantissa;
    private readonly long exponent;

    public BigNumber(long value) : this((double)value, 0)
    {
    }

    public BigNumber(double value) : this(value, 0)
    {
    }

    public BigNumber(decimal value) : this((double)value, 0)
    {
    }

    public BigNumber(BigNumber other)
    {
        this = other;
    }

    /// <summary>
    /// Reads ToStringForSave's form ("123456789012345E3"), plain and scientific numbers ("1500",
    /// "1.5E+20") and ToString's short form ("1.2K", "3.4ab"); null or empty is zero.
    /// </summary>
    public BigNumber(string text)
    {
        this = new BigNumber();
        if (string.IsNullOrEmpty(text))
        {
            return;
        }

        text = text.Trim();
        int end = text.Length;
        while (end > 0 && char.IsLetter(text[end - 1]))
        {
            end--;
        }

        if (end < text.Length)
        {
            // Each unit is three powers of ten: "3.4ab" is unit 6, so it becomes 3.4 with exponent
            // 18.
            this = new BigNumber(Parse(text.Substring(0, end)), 3 * UnitIndex(text.Substring(end)));
            return;
        }

        int e = text.LastIndexOfAny(new[] { 'E', 'e' });
        if (e < 0)
        {
            this = new BigNumber(Parse(text), 0);
            return;
        }

        // Splitting at the last E lets "1.5E+20" read as 1.5 with exponent 20, which the private
        // constructor rescales to 1.5e14 with exponent 6.
        this = new BigNumber(Parse(text.Substring(0, e)), long.Parse(text.Substring(e + 1), CultureInfo.InvariantCulture));
    }

    private BigNumber(double mantissa, long exponent)
    {
        // Any zero result, such as 5 - 5, gets the same fields as the default value.
        if (mantissa == 0)
        {
            this.mantissa = 0;
            this.exponent = 0;
            return;
        }

        double size = Math.Abs(mantissa);
        // Aims for 15 integer digits without letting the exponent go below 0: 1.5e20 at exponent 0
        // shifts by 6 to 1.5e14 at exponent 6, while 5 at exponent 10 can shift only by -10 and
        // becomes 5e10 at exponent 0.
        long shift = Math.Max((long)Math.Floor(Math.Log10(size)) - 14, -exponent);
        mantissa = Scale(mantissa, -shift);
        exponent += shift;
        // Rounding in Log10 or Scale can leave the mantissa one digit off the target; these
        // branches move it back one place.
        if (Math.Abs(mantissa) >= LIMIT)
        {
            mantissa /= 10;
            exponent++;
        }
        else if (exponent > 0 && Math.Abs(mantissa) < LIMIT / 10)
        {
            mantissa *= 10;
            exponent--;
        }

        this.mantissa = mantissa;
        this.exponent = exponent;
    }

    public static implicit operator BigNumber(long value)
    {
        return new BigNumber(value);
    }

    public static implicit operator BigNumber(double value)
    {
        return new BigNumber(value);
    }

    public static implicit operator BigNumber(decimal value)
    {
        return new BigNumber(value);
    }

    public static explicit operator float(BigNumber value)
    {
        return (float)value.ToDouble();
    }

    public static explicit operator decimal(BigNumber value)
    {
        return (decimal)value.ToDouble();
    }

    public static BigNumber operator +(BigNumber a, BigNumber b)
    {
        if (a.exponent < b.exponent)
        {
            return b + a;
        }

        // Example: 1.2e17 (1.2e14, exponent 3) plus 5e15 (5e14, exponent 1) adds 5e12 to 1.2e14,
        // giving 1.25e14 with exponent 3.
        return new BigNumber(a.mantissa + Scale(b.mantissa, b.exponent - a.exponent), a.exponent);
    }

    public static BigNumber operator -(BigNumber a, BigNumber b)
    {
        return a + new BigNumber(-b.mantissa, b.exponent);
    }

    public static BigNumber operator *(BigNumber a, BigNumber b)
    {
        // (2e14, exponent 1) times (3e14, exponent 1) is 6e28 with exponent 2, which the
        // constructor stores as 6e14 with exponent 16.
        return new BigNumber(a.mantissa * b.mantissa, a.exponent + b.exponent);
    }

    public static BigNumber operator /(BigNumber a, BigNumber b)
    {
        if (b.mantissa == 0)
        {
            throw new DivideByZeroException();
        }

        // 3 divided by (1.5e14, exponent 1) gives 2e-14 with exponent -1, which the constructor
        // stores as 2e-15 with exponent 0.
        return new BigNumber(a.mantissa / b.mantissa, a.exponent - b.exponent);
    }

    public static bool operator ==(BigNumber a, BigNumber b)
    {
        return a.mantissa == b.mantissa && a.exponent == b.exponent;
    }

    public static bool operator !=(BigNumber a, BigNumber b)
    {
        return !(a == b);
    }

    public static bool operator <(BigNumber a, BigNumber b)
    {
        // An exact zero difference gets mantissa 0, so equal values are neither less nor greater.
        return (a - b).mantissa < 0;
    }

    public static bool operator >(BigNumber a, BigNumber b)
    {
        return (a - b).mantissa > 0;
    }

    public static bool operator <=(BigNumber a, BigNumber b)
    {
        return (a - b).mantissa <= 0;
    }

    public static bool operator >=(BigNumber a, BigNumber b)
    {
        return (a - b).mantissa >= 0;
    }

    public override bool Equals(object obj)
    {
        return obj is BigNumber other && this == other;
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(mantissa, exponent);
    }

    /// <summary>
    /// The short display form: the value in thousands units K, M, B, T, then aa, ab ... az, ba ...,
    /// cut (not rounded) to at most the given decimals, e.g. 1234 is "1.2K" and 15 is "15".
    /// </summary>
    public string ToString(int decimals)
    {
        if (mantissa == 0)
        {
            return "0";
        }

        // The power of ten of the leading digit; 1234 has power 3, so it lands in unit 1 and is
        // scaled to 1.234.
        long digits = (long)Math.Floor(Math.Log10(Math.Abs(mantissa))) + exponent;
        // Fractions have negative powers; clamping them to unit 0 prints them unscaled.
        long unit = Math.Max(0, digits / 3);
        double value = Scale(mantissa, exponent - 3 * unit);
        if (Math.Abs(value) >= 1000)
        {
            value /= 1000;
            unit++;
        }

        double cut = Math.Pow(10, decimals);
        // The nudge away from zero keeps products like 0.29 × 100 = 28.999999999999996 from
        // truncating to 28.
        value = Math.Truncate(value * cut + Math.Sign(value) * 1e-6) / cut;
        return value.ToString("0." + new string('#', decimals), CultureInfo.InvariantCulture) + UnitName(unit);
    }

    public string ToStringForSave()
    {
        string digits = mantissa.ToString("R", CultureInfo.InvariantCulture);
        // 1.5e20 saves as "150000000000000E6", which the string constructor reads back through its
        // E branch.
        return exponent == 0 ? digits : digits + "E" + exponent.ToString(CultureInfo.InvariantCulture);
    }

    private double ToDouble()
    {
        return Scale(mantissa, exponent);
    }

    private static double Scale(double value, long power)
    {
        // Negative powers divide by a positive power of ten: 1234 with power -3 is 1234 / 1000 =
        // 1.234.
        return power >= 0 ? value * Math.Pow(10, power) : value / Math.Pow(10, -power);
    }

    private static double Parse(string number)
    {
        return double.Parse(number, NumberStyles.Float, CultureInfo.InvariantCulture);
    }

    private static string UnitName(long unit)
    {
        if (unit < UNITS.Length)
        {
            return UNITS[unit];
        }

        long index = unit - UNITS.Length;
        // Offsets past the five fixed units count in base 26 from "aa": unit 5 is "aa" and unit 31
        // is "ba"; UnitIndex reverses this.
        return new string(new[] { (char)('a' + index / 26), (char)('a' + index % 26) });
    }

    private static long UnitIndex(string name)
    {
        int index = Array.IndexOf(UNITS, name);
        if (index >= 0)
        {
            return index;
        }

        return UNITS.Length + (name[0] - 'a') * 26 + (name[1] - 'a');
    }
}
