/*
 * Expiration kind of a trade action; ReportRow treats FixedDuration specially.
 */
namespace Model
{
    public enum EMPExpirationType
    {
        Unknown,
        FixedExpiration,
        FixedDuration
    }
}
