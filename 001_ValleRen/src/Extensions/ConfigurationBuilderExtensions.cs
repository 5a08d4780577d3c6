/*
 * Adds appSettings.json, resolved against the current working directory, as a required JSON
 * configuration source and returns the same builder for chaining.
 */
using Microsoft.Extensions.Configuration;
using System.IO;

namespace ValleRen.Extensions
{
    internal static class ConfigurationBuilderExtensions
    {
        public static IConfigurationBuilder AddFileConfiguration(this IConfigurationBuilder configurationBuilder)
        {
            configurationBuilder
                .SetBasePath(Directory.GetCurrentDirectory())
                .AddJsonFile("appSettings.json");
            return configurationBuilder;
        }
    }
}
