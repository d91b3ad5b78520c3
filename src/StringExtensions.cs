/*
 * String helpers that repeat a character and shorten numbers to two decimals plus a suffix: k, m
 * or b, and for long values also t, q or Q.
 */
using System;

public static class StringExtensions
{

    public static string Repeat(this char c, int n)
    {
        return new String(c, n);
    }

    public static string ToSimpleK(this int val)
    {
        // Thresholds are strict, so 1000 prints as "1000" and 1500 as "1.50k"; negative values
        // never pass them and print in full.
        if(val > 1000000000){
            return ((decimal)val/ new decimal(1000000000)).ToString("0.00") + "b";
        }
        else if(val > 1000000){
            return ((decimal)val/ new decimal(1000000)).ToString("0.00") + "m";
        }
        else if (val > 1000){
            // Decimal division with "0.00" rounds to two places, so 999999 becomes "1000.00k".
            return ((decimal)val/ new decimal(1000)).ToString("0.00") + "k";
        }else{
            return val.ToString();
        }
    }

    public static string ToSimpleK(this uint val)
    {
        if(val > 1000000000){
            return ((decimal)val/ new decimal(1000000000)).ToString("0.00") + "b";
        }
        else if(val > 1000000){
            return ((decimal)val/ new decimal(1000000)).ToString("0.00") + "m";
        }
        else if (val > 1000){
            return ((decimal)val/ new decimal(1000)).ToString("0.00") + "k";
        }else{
            return val.ToString();
        }
    }


    public static string ToSimpleK(this long val)
    {
        // The long overload adds three larger bands, each 1000 times the one below.
        if(val > 1000000000000000000){
            return ((decimal)val/ new decimal(1000000000000000000)).ToString("0.00") + "Q";       
        }
        else if (val > 1000000000000000){
            return ((decimal)val/ new decimal(1000000000000000)).ToString("0.00") + "q";
        }
        else if (val > 1000000000000){
            return ((decimal)val/ new decimal(1000000000000)).ToString("0.00") + "t";
        }
        else if(val > 1000000000){
            return ((decimal)val/ new decimal(1000000000)).ToString("0.00") + "b";
        }
        else if(val > 1000000){
            return ((decimal)val/ new decimal(1000000)).ToString("0.00") + "m";
        }
        else if (val > 1000){
            return ((decimal)val/ new decimal(1000)).ToString("0.00") + "k";
        }else{
            return val.ToString();
        }
    }
}
