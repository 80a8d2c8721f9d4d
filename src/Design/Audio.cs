/*
 * Plain record of one audio file, with public fields and a field-by-field Clone, so a copy can be
 * edited without changing the original. Strings are shared but immutable.
 */
using System;

namespace SolraDor.Design
{
    public class Audio
    {
        public string audioID;
        public string name;
        public float time;
        public float size;
        public int link;
        public string type;
        public string absolutePath;
        public bool isOrigin;
        public long createTimeTicks;
        public long lastTimeTicks;

        public float volume;

        public string CreateTimeTicksStr => GetDateTimeStr(createTimeTicks);

        public string LastTimeTicksStr => GetDateTimeStr(lastTimeTicks);

        public Audio Clone()
        {
            return new Audio
            {
                audioID = audioID,
                name = name,
                time = time,
                size = size,
                link = link,
                type = type,
                absolutePath = absolutePath,
                isOrigin = isOrigin,
                createTimeTicks = createTimeTicks,
                lastTimeTicks = lastTimeTicks,
                volume = volume
            };
        }

        /// <summary>
        /// Reads the value as DateTime ticks and formats it with colons; for example, 0 gives
        /// "0001:01:01". A tick count outside DateTime's range throws.
        /// </summary>
        private static string GetDateTimeStr(long timeTicks)
        {
            var dateTime = new DateTime(timeTicks);
            return dateTime.ToString("yyyy:MM:dd");
        }
    }
}
