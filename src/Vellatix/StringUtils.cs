/*
 * String extensions for showing prices and durations. Most duration helpers build a TimeSpan from
 * seconds or milliseconds and print chosen components with fixed patterns through Fmt; the
 * race-time ones first round to the nearest millisecond.
 */
using System;
using System.Text;
using UnityEngine;

namespace Vellatix {
    public static class StringUtils {
        public static string Fmt( this string pattern, object arg ) {
            return string.Format( pattern, arg );
        }

        public static string Fmt( this string pattern, params object[] args ) {
            return string.Format( pattern, args );
        }

        public static string FormatPrice( this int price ) {
            if ( 0 == price ) {
                return "0";
            }
            // Groups thousands by the current culture, e.g. 1234567 gives "1,234,567" under en-US.
            return price.ToString( "#,##0" );
        }

        public static string FormatPrice( this float price ) {
            // Floors before formatting, so 9.99f shows as "9" and -0.5f as "-1".
            return Mathf.FloorToInt( price ).FormatPrice();
        }

        // A float such as 29.8f lies just below its decimal value, so it is rounded, not truncated.
        static TimeSpan ToNearestMillisecond( float sec ) {
            return TimeSpan.FromMilliseconds( Math.Round( sec * 1000d ) );
        }

        public static string SecondsToString( this float sec ) {
            var time = ToNearestMillisecond( sec );
            // Milliseconds are truncated to hundredths: 75.456f gives "1:15.45". Hours are not
            // shown, so 3600 seconds gives "0:00.00".
            return "{0:0}:{1:00}.{2:00}".Fmt( time.Minutes, time.Seconds, time.Milliseconds / 10 );
        }

        public static string SecondsToRaceTimeString( this float sec ) {
            var time = ToNearestMillisecond( sec );
            return "{0:0}:{1:00}.{2:000}".Fmt( time.Minutes, time.Seconds, time.Milliseconds );
        }

        public static string SecondsToRaceDiffString( this float sec ) {
            // Zero takes the minus sign and gives "-0:00.000". Abs keeps the components
            // non-negative, so the sign appears only once.
            var sign = ( sec > 0 ) ? ( "+" ) : ( "-" );
            var time = ToNearestMillisecond( Mathf.Abs( sec ) );
            return "{3}{0:0}:{1:00}.{2:000}".Fmt( time.Minutes, time.Seconds, time.Milliseconds, sign );
        }

        public static string HoursToString( this float sec ) {
            var time = TimeSpan.FromSeconds( sec );
            // Only the Hours component (0–23) is used, so whole days are lost: 90000 seconds (25
            // hours) shows "01:00:00".
            return "{0:00}:{1:00}:{2:00}".Fmt( Mathf.Clamp( time.Hours, 0, 99 ), time.Minutes, time.Seconds );
        }

        public static string HoursToStringFull( this float sec ) {
            var time = TimeSpan.FromSeconds( sec );
            // Uses TotalHours, floored and capped at 999, so 90000 seconds shows "25:00:00".
            return "{0:00}:{1:00}:{2:00}".Fmt( Mathf.Clamp( Mathf.Floor( Convert.ToSingle( time.TotalHours ) ), 0, 999 ), time.Minutes, time.Seconds );
        }

        public static string MillisecondsToString( this int mill ) {
            var sb = new StringBuilder();
            var span = TimeSpan.FromMilliseconds( mill );
            if ( span.Days > 0 ) {
                sb.AppendFormat( "{0:#,##0}:", span.Days );
            }
            // Hours and minutes are not zero-padded: 3723000 ms gives "1:2".
            sb.AppendFormat( "{0}:{1}", span.Hours, span.Minutes );
            return sb.ToString();
        }

        public static string MillisecondsToCountdown( this float mill ) {
            var sb = new StringBuilder();
            var span = TimeSpan.FromMilliseconds( mill );
            if ( span.Days > 0 ) {
                sb.AppendFormat( "{0:#,##0}:", span.Days );
            }
            // A day count, when present, comes before the padded clock: 90061000 ms gives
            // "1:01:01:01".
            sb.AppendFormat( "{0:00}:{1:00}:{2:00}", span.Hours, span.Minutes, span.Seconds );
            return sb.ToString();
        }

        public static string MillisecondsToLeaderboardCountdown( this float mill ) {
            var sb = new StringBuilder();
            var span = TimeSpan.FromMilliseconds( mill );
            // Once a day or more remains, only the day count is shown: 172800000 ms gives "02
            // days".
            if ( span.Days > 0 ) {
                sb.AppendFormat( "{0:00} days", span.Days );
            }
            else {
                sb.AppendFormat( "{0:00}:{1:00}:{2:00}", span.Hours, span.Minutes, span.Seconds );
            }
            return sb.ToString();
        }
    }
}
