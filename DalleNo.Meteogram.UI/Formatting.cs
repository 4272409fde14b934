/*
 * Turns forecast values into display pieces for the meteogram: abbreviated day names, an
 * hour-and-minute pair of spans, a colour for a whole-degree temperature, picture file names for
 * numeric weather codes, and a wind picture for a compass string. Temperature colour comes from
 * three fixed colours joined by two linear gradients computed in gradientBetweenColors, and
 * getTemperatureColorRef repeats that logic to produce an ArgbColor. getExpectIcon is the entry to
 * a chain of four internal lookups: each handles its own codes, passes the rest down, and
 * getClearSkyExpectIcon ends the chain with icon.png. The class holds no state, so its methods can
 * be called in any order.
 */
using System;
using DalleNo.SharedKernel;

using Microsoft.FSharp.Core;

using System.Globalization;

namespace DalleNo.Meteogram.UI
{
    /// <summary>
    /// Every member is static and no field is declared, so results depend only on the arguments,
    /// plus the current UI culture in getShortDayName.
    /// </summary>
    public static class Formatting
    {
        /// <summary>
        /// Uses the current UI culture rather than the formatting culture, so the result follows
        /// whatever UI culture the calling thread has when it runs; for a Monday, en-US gives
        /// "Mon".
        /// </summary>
        public static string getShortDayName(DateTime dateTime)
        {
            return System.Globalization.CultureInfo.CurrentUICulture.DateTimeFormat.GetAbbreviatedDayName(dateTime.DayOfWeek);
        }
        /// <summary>
        /// Returns a two-element F# list with the hour span first and the minute span second; the
        /// two spans get different second constructor arguments, 12 for the hour and 10 for the
        /// minute.
        /// </summary>
        public static Microsoft.FSharp.Collections.FSharpList<Span> formattedForHour(DateTime date)
        {
            // HH is the 24-hour hour padded to two digits, the dot is copied literally, and mm is
            // the minute padded to two digits, so 14:05 gives "14." and "05".
            Span hour = new Span(date.ToString("HH."), 12);
            Span minute = new Span(date.ToString("mm"), 10);
            // Cons prepends, so the minute is consed onto Empty first and the hour onto that,
            // giving [hour; minute].
            return Microsoft.FSharp.Collections.FSharpList<Span>.Cons(hour, Microsoft.FSharp.Collections.FSharpList<Span>.Cons(minute, Microsoft.FSharp.Collections.FSharpList<Span>.Empty));
        }
        /// <summary>
        /// Linearly interpolates each channel between two SharedKernel colours: the per-step
        /// increment is the channel difference divided by steps - 1, so idx 0 yields startColor and
        /// idx steps - 1 yields endColor. steps must be above 1, since steps - 1 is the divisor.
        /// Example: with steps 25 and idx 12, each channel lands at start + 12/24 of the
        /// difference, halfway.
        /// </summary>
        public static Color gradientBetweenColors(Color startColor, Color endColor, int steps, int idx)
        {
            double da = (endColor.a - startColor.a) / (steps-1);
            double dR = (endColor.r - startColor.r) / (steps-1);
            double dG = (endColor.g - startColor.g) / (steps-1);
            double dB = (endColor.b - startColor.b) / (steps-1);
            // Channels are blended first and scaled by 255 afterwards, which fits inputs whose
            // channels lie between 0 and 1 like the constants below; the scaled values go to
            // Color.FromRgba in red, green, blue, alpha order.
            double nR = 255 * (startColor.r + idx * dR);
            double nG = 255 * (startColor.g + idx * dG);
            double nB = 255 * (startColor.b + idx * dB);
            double na = 255 * (startColor.a + idx * da);
    	    return Color.FromRgba(nR, nG, nB, na);
        }
        /// <summary>
        /// Maps a whole-degree temperature onto five bands: at or below -15 the low constant, -14
        /// to 9 a 25-step gradient from low to middle, exactly 10 the middle constant, 11 to 29 a
        /// 20-step gradient from middle to high, and 30 or above the high constant. Gradient ends
        /// meet the constant bands: -14 gives idx 1, 9 gives idx 24, the last step and so the
        /// middle colour, and 29 gives idx 19, the high colour. Example: 20 gives idx 10, ten
        /// nineteenths of the way from middle to high.
        /// </summary>
        public static DalleNo.SharedKernel.Color getTemperatureColor(int temp)
        {
            if ((temp <= -15))
            {
                return new DalleNo.SharedKernel.Color(1, 0.4117647111, 0.7058823705, 0.8235294223, 0.6176470518, 0.538461566, 0.5476190448);
            }
            else
            {
                bool moreThatMinus15AndLowerThat10 = ((temp > -15) && (temp < 10));
                if (moreThatMinus15AndLowerThat10)
                {
                    // temp + 15 shifts the open range -14..9 to idx 1..24; with 25 steps the
                    // divisor is 24, so the band runs from one step past the low constant up to
                    // the middle one.
                    return gradientBetweenColors(new DalleNo.SharedKernel.Color(1, 0.4117647111, 0.7058823705, 0.8235294223, 0.6176470518, 0.538461566, 0.5476190448), new DalleNo.SharedKernel.Color(1, 0.9058823586, 0.3686274588, 0.1960784346, 0.5509803891, 0.7903930545, 0.04051565379), 25, temp + 15);
                }
                else
                {
                    // Only 10 has its own case; every other value of 10 or more goes through the
                    // range test in default.
                    switch (temp)
                    {
                        case 10:
                            return new DalleNo.SharedKernel.Color(1, 0.9058823586, 0.3686274588, 0.1960784346, 0.5509803891, 0.7903930545, 0.04051565379);
                        default:
                            bool moreThat10AndLowerThat30 = ((temp > 10) && (temp < 30));
                            if (moreThat10AndLowerThat30)
                            {
                                // temp - 10 maps 11..29 to idx 1..19 against a divisor of 19.
                                return gradientBetweenColors(new DalleNo.SharedKernel.Color(1, 0.9058823586, 0.3686274588, 0.1960784346, 0.5509803891, 0.7903930545, 0.04051565379), new DalleNo.SharedKernel.Color(1, 0.7254902124, 0.1058823541, 0.1294117719, 0.4156862795, 0.7452830076, 0.9936708808), 20, temp - 10);
                            }
                            else
                            {
                                // Reached for 30 and above.
                                return new DalleNo.SharedKernel.Color(1, 0.7254902124, 0.1058823541, 0.1294117719, 0.4156862795, 0.7452830076, 0.9936708808);
                            }
                    }
                }
            }
        }
        /// <summary>
        /// Same bands, colour constants and gradients as getTemperatureColor, but the result is copied into a ArgbColor
        /// with alpha passed first, then red, green and blue. A change to a band or a constant must
        /// be made in both methods.
        /// </summary>
        public static DalleNo.Meteogram.UI.ArgbColor getTemperatureColorRef(int temp)
        {
            if ((temp <= -15))
            {
                DalleNo.SharedKernel.Color colorA = new DalleNo.SharedKernel.Color(1, 0.4117647111, 0.7058823705, 0.8235294223, 0.6176470518, 0.538461566, 0.5476190448);
                return new DalleNo.Meteogram.UI.ArgbColor(colorA.a, colorA.r, colorA.g, colorA.b);
            }
            else
            {
                bool moreThatMinus15AndLowerThat10 = ((temp > -15) && (temp < 10));
                if (moreThatMinus15AndLowerThat10)
                {
                    // This branch copies the channels of the value Color.FromRgba produced,
                    // whereas the constant branches copy channels straight from the constructor.
                    DalleNo.SharedKernel.Color colorA = gradientBetweenColors(new DalleNo.SharedKernel.Color(1, 0.4117647111, 0.7058823705, 0.8235294223, 0.6176470518, 0.538461566, 0.5476190448), new DalleNo.SharedKernel.Color(1, 0.9058823586, 0.3686274588, 0.1960784346, 0.5509803891, 0.7903930545, 0.04051565379), 25, temp + 15);
                    return new DalleNo.Meteogram.UI.ArgbColor(colorA.a, colorA.r, colorA.g, colorA.b);
                }
                else
                {
                    switch (temp)
                    {
                        case 10:
                            {
                                DalleNo.SharedKernel.Color colorA = new DalleNo.SharedKernel.Color(1, 0.9058823586, 0.3686274588, 0.1960784346, 0.5509803891, 0.7903930545, 0.04051565379);
                                return new DalleNo.Meteogram.UI.ArgbColor(colorA.a, colorA.r, colorA.g, colorA.b);
                            }
                        default:
                            bool moreThat10AndLowerThat30 = ((temp > 10) && (temp < 30));
                            if (moreThat10AndLowerThat30)
                            {
                                DalleNo.SharedKernel.Color colorA = gradientBetweenColors(new DalleNo.SharedKernel.Color(1, 0.9058823586, 0.3686274588, 0.1960784346, 0.5509803891, 0.7903930545, 0.04051565379), new DalleNo.SharedKernel.Color(1, 0.7254902124, 0.1058823541, 0.1294117719, 0.4156862795, 0.7452830076, 0.9936708808), 20, temp - 10);
                                return new DalleNo.Meteogram.UI.ArgbColor(colorA.a, colorA.r, colorA.g, colorA.b);
                            }
                            else
                            {
                                DalleNo.SharedKernel.Color colorA = new DalleNo.SharedKernel.Color(1, 0.7254902124, 0.1058823541, 0.1294117719, 0.4156862795, 0.7452830076, 0.9936708808);
                                return new DalleNo.Meteogram.UI.ArgbColor(colorA.a, colorA.r, colorA.g, colorA.b);
                            }
                    }
                }
            }
        }
        /// <summary>
        /// Last link of the icon chain. Codes 116 and 113 choose a picture by temperature, testing
        /// strict less-than thresholds from coldest up; 119 gives dizzy.png; any other code gives
        /// icon.png. Example: code 116 at -6 fails temp &lt; -6 and passes temp &lt; 9, giving
        /// cap.png; code 113 at 25 passes only temp &lt; 29, giving bigsmile_glasses.png.
        /// </summary>
        internal static string getClearSkyExpectIcon(int code, int temp)
        {
            if (code == 116)
            {
                bool lowerThatMinus6 = (temp < -6);
                if (lowerThatMinus6)
                {
                    return "ear_muff_smile.png";
                }
                bool lowerThat9 = (temp < 9);
                if (lowerThat9)
                {
                    return "cap.png";
                }
                bool lowerThat24 = (temp < 24);
                if (lowerThat24)
                {
                    return "smile.png";
                }
                return "drink_big_smile.png";
            }
            if (code == 119)
            {
                return "dizzy.png";
            }
            if (code == 113)
            {
                bool lowerThatMinus1 = (temp < -1);
                if (lowerThatMinus1)
                {
                    return "ear_muff_big_smile.png";
                }
                bool lowerThat10 = (temp < 10);
                if (lowerThat10)
                {
                    return "cap_big_smile.png";
                }
                bool lowerThat23 = (temp < 23);
                if (lowerThat23)
                {
                    return "glasses.png";
                }
                bool lowerThat29 = (temp < 29);
                if (lowerThat29)
                {
                    return "bigsmile_glasses.png";
                }
                return "bigsmile_glasses_drink.png";
            }
            return "icon.png";
        }
        /// <summary>
        /// Resolves its listed codes and hands every other code, plus 119 when neither of its tests
        /// fires, to getClearSkyExpectIcon. For 122 and 119 the temperature test runs before the
        /// pressure test, so below 5 degrees cap_sad.png wins even when pressure is under 991.
        /// Called directly, 248 gives dizzy.png at any pressure; the sleepy.png variant for 248
        /// sits one level up, in getDrizzleAndRainExpectIcon.
        /// </summary>
        internal static string getCloudAndFogExpectIcon(int code, int temp, int pressure)
        {
            switch (code)
            {
                case 143:
                    if (pressure < 991)
                    {
                        return "sleepy.png";
                    }
                    return "dizzy.png";
                case 176:
                    return "umbrella.png";
                case 179:
                    return "umbrella.png";
                case 182:
                    return "umbrella.png";
                case 185:
                    return "umbrella.png";
                case 200:
                    return "fear_umbrella_light.png";
                case 227:
                    return "book_sad.png";
                case 230:
                    return "face_blizzard.png";
                case 248:
                    return "dizzy.png";
                case 122:
                    if (temp < 5)
                    {
                        return "cap_sad.png";
                    }
                    if (pressure < 991)
                    {
                        return "sleepy.png";
                    }
                    return "dizzy.png";
                case 119:
                    if (temp < 5)
                    {
                        return "cap_sad.png";
                    }
                    if (pressure < 991)
                    {
                        return "sleepy.png";
                    }
                    // getClearSkyExpectIcon returns dizzy.png for 119, the same file the 122
                    // branch ends with.
                    return getClearSkyExpectIcon(code, temp);
                default:
                    return getClearSkyExpectIcon(code, temp);
            }
        }
        /// <summary>
        /// Resolves the codes 260 to 338 listed here and sends every other code to
        /// getCloudAndFogExpectIcon. Code 248 tests pressure at this level first, so through this
        /// method a pressure below 991 yields sleepy.png and any other pressure reaches the 248
        /// case one level down, which yields dizzy.png.
        /// </summary>
        internal static string getDrizzleAndRainExpectIcon(int code, int temp, int pressure)
        {
            switch (code)
            {
                case 260:
                    if (pressure < 991)
                    {
                        return "sleepy.png";
                    }
                    return "dizzy.png";
                case 263:
                    return "umbrella.png";
                case 266:
                    return "umbrella_sad.png";
                case 281:
                    return "umbrella_sad.png";
                case 284:
                    return "umbrella_sad.png";
                case 293:
                    return "umbrella.png";
                case 296:
                    return "book_smile.png";
                case 299:
                    return "umbrella.png";
                case 302:
                    return "umbrella_sad.png";
                case 305:
                    return "umbrella.png";
                case 308:
                    return "umbrella_sad.png";
                case 311:
                    return "umbrella_sad.png";
                case 314:
                    return "umbrella_sad.png";
                case 317:
                    return "umbrella_sad.png";
                case 320:
                    return "umbrella_sad.png";
                case 323:
                    return "umbrella.png";
                case 326:
                    return "umbrella_sad.png";
                case 329:
                    return "umbrella.png";
                case 332:
                    return "umbrella_sad.png";
                case 335:
                    return "umbrella.png";
                case 338:
                    return "book_sad.png";
                case 248:
                    if (pressure < 991)
                    {
                        return "sleepy.png";
                    }
                    return getCloudAndFogExpectIcon(code, temp, pressure);
                default:
                    return getCloudAndFogExpectIcon(code, temp, pressure);
            }
        }
        /// <summary>
        /// Resolves 338 and the codes 350 to 368 ahead of the lower levels and sends every other
        /// code to getDrizzleAndRainExpectIcon. 338 is overridden only below 0 degrees; otherwise
        /// it passes down and getDrizzleAndRainExpectIcon returns book_sad.png. Example: 338 at -3
        /// gives ear_muff_sad.png, at 5 gives book_sad.png.
        /// </summary>
        internal static string getSleetAndShowerExpectIcon(int code, int temp, int pressure)
        {
            switch (code)
            {
                // Five codes share one branch: below 10 degrees book_sad.png, otherwise
                // umbrella_sad.png.
                case 353:
                case 356:
                case 359:
                case 362:
                case 365:
                    if (temp < 10)
                    {
                        return "book_sad.png";
                    }
                    return "umbrella_sad.png";
                case 350:
                    return "umbrella_sad.png";
                case 368:
                    return "umbrella_sad.png";
                case 338:
                    if (temp < 0)
                    {
                        return "ear_muff_sad.png";
                    }
                    return getDrizzleAndRainExpectIcon(code, temp, pressure);
                default:
                    return getDrizzleAndRainExpectIcon(code, temp, pressure);
            }
        }
        /// <summary>
        /// Public entry to the chain: resolves 368, 371, 374, 377, 386, 389, 392 and 395 itself and
        /// passes the rest to getSleetAndShowerExpectIcon, from where unresolved codes flow through
        /// getDrizzleAndRainExpectIcon, getCloudAndFogExpectIcon and getClearSkyExpectIcon. Each
        /// level tests before delegating, so a code listed at several levels takes the first
        /// matching rule from the top. Example: 248 with pressure 980 misses here and in
        /// getSleetAndShowerExpectIcon, then gets sleepy.png from getDrizzleAndRainExpectIcon; a
        /// code no level lists ends as icon.png.
        /// </summary>
        public static string getExpectIcon(int code, int temp, int pressure)
        {
            switch (code)
            {
                case 371:
                case 374:
                case 377:
                    if (temp < 10)
                    {
                        return "book_sad.png";
                    }
                    return "umbrella_sad.png";
                case 368:
                    // Below 10 degrees 368 is settled here; at 10 and above it passes down and
                    // gets umbrella_sad.png from the 368 case in getSleetAndShowerExpectIcon.
                    if (temp < 10)
                    {
                        return "book_sad.png";
                    }
                    return getSleetAndShowerExpectIcon(code, temp, pressure);
                case 386:
                    return "fear_umbrella_light.png";
                case 389:
                    return "fear_umbrella.png";
                case 392:
                    return "fear_umbrella_light.png";
                case 395:
                    return "fear_umbrella.png";
                default:
                    return getSleetAndShowerExpectIcon(code, temp, pressure);
            }
        }

        /**This function will return weather icon by weather code
         * @return Weather icon
         */
        public static string getWeatherIcon(int code)
        {
            // Unlisted codes, negatives included, return icon.png, the same fallback
            // getClearSkyExpectIcon uses. Several codes share a file: 227, 338 and 371 all give
            // strongsnow.png.
            switch (code)
            {
                case 113:
                    return "sun.png";
                case 116:
                    return "cloudy.png";
                case 119:
                    return "cloud.png";
                case 122:
                    return "cloudly.png";
                case 143:
                    return "lightfog.png";
                case 176:
                    return "lightrainsun.png";
                case 179:
                    return "lightsnowsun.png";
                case 182:
                    return "lightrainsnowsun.png";
                case 185:
                    return "pathyfrezzingdizzle.png";
                case 200:
                    return "flash.png";
                case 227:
                    return "strongsnow.png";
                case 230:
                    return "blizzard.png";
                case 248:
                    return "fog.png";
                case 260:
                    return "fogice.png";
                case 263:
                    return "drizzlesun.png";
                case 266:
                    return "lightdizzle.png";
                case 281:
                    return "moderatedizzleice.png";
                case 284:
                    return "strongdizzleice.png";
                case 293:
                    return "lightrainsun.png";
                case 296:
                    return "lightrain.png";
                case 299:
                    return "moderaterainsun.png";
                case 302:
                    return "moderaterain.png";
                case 305:
                    return "strongrainsun.png";
                case 308:
                    return "strongrain.png";
                case 311:
                    return "moderatefreezingrain.png";
                case 314:
                    return "strongfreezingrain.png";
                case 317:
                    return "lightrainsnow.png";
                case 320:
                    return "rainsnow.png";
                case 323:
                    return "lightsnowsun.png";
                case 326:
                    return "lightsnow.png";
                case 329:
                    return "moderatesnowsun.png";
                case 332:
                    return "moderatesnow.png";
                case 335:
                    return "strongsnowsun.png";
                case 338:
                    return "strongsnow.png";
                case 350:
                    return "moderateice.png";
                case 353:
                    return "lightrain.png";
                case 356:
                    return "moderaterain.png";
                case 359:
                    return "hardrain.png";
                case 362:
                    return "lightrainsnow.png";
                case 365:
                    return "rainsnow.png";
                case 368:
                    return "lightsnow.png";
                case 371:
                    return "strongsnow.png";
                case 374:
                    return "lightice.png";
                case 377:
                    return "strongice.png";
                case 386:
                    return "flashlightrain.png";
                case 389:
                    return "flashstrongrain.png";
                case 392:
                    return "flashlightsnow.png";
                case 395:
                    return "flashmoderatesnow.png";
                default:
                    return "icon.png";
            }
        }
        /**This function will return weather night icon by weather code
         * @return Weather icon
         */
        public static string getWeatherNightIcon(int code)
        {
            // Switches on the same codes as getWeatherIcon, with the same icon.png fallback; only
            // 113, 116, 176, 179, 182, 185, 263, 293, 299, 305, 323, 329, 335 and 392 return a
            // different file, one whose name contains moon. A change to any other code has to be
            // made in both switches.
            switch (code)
            {
                case 113:
                    return "moon.png";
                case 116:
                    return "moonly.png";
                case 119:
                    return "cloud.png";
                case 122:
                    return "cloudly.png";
                case 143:
                    return "lightfog.png";
                case 176:
                    return "lightrainmoon.png";
                case 179:
                    return "lightsnowmoon.png";
                case 182:
                    return "lightrainsnowmoon.png";
                case 185:
                    return "pathyfrezzingdizzlemoon.png";
                case 200:
                    return "flash.png";
                case 227:
                    return "strongsnow.png";
                case 230:
                    return "blizzard.png";
                case 248:
                    return "fog.png";
                case 260:
                    return "fogice.png";
                case 263:
                    return "drizzlemoon.png";
                case 266:
                    return "lightdizzle.png";
                case 281:
                    return "moderatedizzleice.png";
                case 284:
                    return "strongdizzleice.png";
                case 293:
                    return "lightrainmoon.png";
                case 296:
                    return "lightrain.png";
                case 299:
                    return "moderaterainmoon.png";
                case 302:
                    return "moderaterain.png";
                case 305:
                    return "strongrainmoon.png";
                case 308:
                    return "strongrain.png";
                case 311:
                    return "moderatefreezingrain.png";
                case 314:
                    return "strongfreezingrain.png";
                case 317:
                    return "lightrainsnow.png";
                case 320:
                    return "rainsnow.png";
                case 323:
                    return "lightsnowmoon.png";
                case 326:
                    return "lightsnow.png";
                case 329:
                    return "moderatesnowmoon.png";
                case 332:
                    return "moderatesnow.png";
                case 335:
                    return "strongsnowmoon.png";
                case 338:
                    return "strongsnow.png";
                case 350:
                    return "moderateice.png";
                case 353:
                    return "lightrain.png";
                case 356:
                    return "moderaterain.png";
                case 359:
                    return "hardrain.png";
                case 362:
                    return "lightrainsnow.png";
                case 365:
                    return "rainsnow.png";
                case 368:
                    return "lightsnow.png";
                case 371:
                    return "strongsnow.png";
                case 374:
                    return "lightice.png";
                case 377:
                    return "strongice.png";
                case 386:
                    return "flashlightrain.png";
                case 389:
                    return "flashstrongrain.png";
                case 392:
                    return "flashlightsnowmoon.png";
                case 395:
                    return "flashmoderatesnow.png";
                default:
                    return "icon.png";
            }
        }
        /**This function will return wind icon by wind dir
         * @return Wind dir icon
         */

        public static string getWind(string dir)
        {
            // Checks dir against the sixteen compass strings in turn, by exact, case-sensitive
            // ordinal equality; null, or any other text such as "n" or "North", falls through to
            // wind_1_W.png, the same file as "E". The file suffix is not the input string, and
            // several inputs share one file: "ESE", "SE", "SSE", "SW" and "WSW" all give
            // wind_1_NE.png.
            if (string.Equals(dir, "N"))
                return "wind_1_S.png";
            if (string.Equals(dir, "NNE"))
                return "wind_1_S.png";
            if (string.Equals(dir, "NE"))
                return "wind_1_SE.png";
            if (string.Equals(dir, "ENE"))
                return "wind_1_SE.png";
            if (string.Equals(dir, "E"))
                return "wind_1_W.png";
            if (string.Equals(dir, "ESE"))
                return "wind_1_NE.png";
            if (string.Equals(dir, "SE"))
                return "wind_1_NE.png";
            if (string.Equals(dir, "SSE"))
                return "wind_1_NE.png";
            if (string.Equals(dir, "S"))
                return "wind_1_N.png";
            if (string.Equals(dir, "SSW"))
                return "wind_1_N.png";
            if (string.Equals(dir, "SW"))
                return "wind_1_NE.png";
            if (string.Equals(dir, "WSW"))
                return "wind_1_NE.png";
            if (string.Equals(dir, "W"))
                return "wind_1_E.png";
            if (string.Equals(dir, "WNW"))
                return "wind_1_SE.png";
            if (string.Equals(dir, "NW"))
                return "wind_1_SE.png";
            if (string.Equals(dir, "NNW"))
                return "wind_1_SE.png";
            return "wind_1_W.png";
        }
    }
}
