namespace Quavezo.Share
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;

    public static class BuildConsts
    {
        /// <summary>
        /// The time the assembly was built, written into it by the build as AssemblyMetadata.
        /// </summary>
        public static readonly DateTime BuildDate = DateTime.Parse(
            typeof(BuildConsts).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "BuildDate").Value,
            CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind).ToLocalTime();
    }
}
