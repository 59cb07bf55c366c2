using System;
using System.Text;

/// <summary>
/// StringBuilder helpers that avoid allocating on every update.
/// </summary>
public static class ExtensionsStringBuilder
{
    public enum TimerComponent
    {
        DAYS,
        HOURS,
        MINS,
        SECS
    }

    /// <summary>
    /// Clears the builder and writes the components from max down to min, separated by ':'.
    /// The first shown component holds the whole remainder (26 hours with max HOURS shows "26"),
    /// the others two digits. Leading zero components are left out while a lower one remains to
    /// show, so a 2 h 5 min span from DAYS to MINS reads "2:05". A negative span shows as zero.
    /// </summary>
    public static void FormatTimer(StringBuilder sb, TimeSpan span, TimerComponent min, TimerComponent max)
    {
        sb.Clear();
        if (span < TimeSpan.Zero)
        {
            span = TimeSpan.Zero;
        }

        bool first = true;
        for (TimerComponent c = max; c <= min; ++c)
        {
            int value = first ? GetTotal(span, c) : GetPart(span, c);
            if (first)
            {
                if (value == 0 && c < min)
                {
                    continue;
                }
                sb.AppendPositiveInt(value);
                first = false;
            }
            else
            {
                sb.Append(':');
                if (value < 10)
                {
                    sb.Append('0');
                }
                sb.AppendPositiveInt(value);
            }
        }
    }

    static int GetTotal(TimeSpan span, TimerComponent c)
    {
        switch (c)
        {
            case TimerComponent.DAYS: return (int)span.TotalDays;
            case TimerComponent.HOURS: return (int)span.TotalHours;
            case TimerComponent.MINS: return (int)span.TotalMinutes;
            default: return (int)span.TotalSeconds;
        }
    }

    static int GetPart(TimeSpan span, TimerComponent c)
    {
        switch (c)
        {
            case TimerComponent.DAYS: return span.Days;
            case TimerComponent.HOURS: return span.Hours;
            case TimerComponent.MINS: return span.Minutes;
            default: return span.Seconds;
        }
    }

    /// <summary>
    /// Appends the digits one char at a time; negative values append "0".
    /// </summary>
    public static StringBuilder AppendPositiveInt(this StringBuilder sb, int value)
    {
        if (value <= 0)
        {
            return sb.Append('0');
        }

        int divisor = 1;
        while (value / divisor >= 10)
        {
            divisor *= 10;
        }
        while (divisor > 0)
        {
            sb.Append((char)('0' + (value / divisor) % 10));
            divisor /= 10;
        }
        return sb;
    }
}
