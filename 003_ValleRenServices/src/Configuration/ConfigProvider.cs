/*
 * Supplies the service endpoint addresses from application configuration. Each property reads the
 * configuration key with its own name the first time it is needed and keeps the string in a
 * private field, so later reads return the cached value without touching configuration again. A
 * key that is absent, whose Value is null, throws ConfigurationErrorsException at the point of
 * first use rather than at startup.
 */
using Microsoft.Extensions.Configuration;
using ValleRen.Contracts.Configuration;
using System.Configuration;

namespace ValleRen.Services.Configuration
{

    public class ConfigProvider(IConfiguration configuration) : IConfigProvider
    {
        private readonly IConfiguration configuration = configuration;
        /// <summary>
        /// Empty string marks a URL as not yet loaded; because the check is IsNullOrEmpty, a key
        /// configured with an empty value is read again on every access instead of being cached.
        /// </summary>
        private string _getLocationsUrl = string.Empty;
        private string _getCountersUrl = string.Empty;
        private string _getNextTicketUrl = string.Empty;
        private string _setTicketStatusUrl = string.Empty;
        private string _pauzaUrl = string.Empty;
        private string _notificationDisplayUrl = string.Empty;






        /// <summary>
        /// The other five properties repeat this pattern with their own key and field.
        /// </summary>
        public string GetLocationsUrl
        {
            get
            {
                if (string.IsNullOrEmpty(_getLocationsUrl))
                {
                    // Once cached, a later change to the configuration value is not seen for the
                    // life of this instance, which is registered as a singleton.
                    _getLocationsUrl = configuration.GetSection("GetLocationsUrl").Value ?? throw new ConfigurationErrorsException();
                }

                return _getLocationsUrl;
            }
        }
        public string GetCountersUrl 
        {
            get
            {
                if (string.IsNullOrEmpty(_getCountersUrl))
                {
                    _getCountersUrl = configuration.GetSection("GetCountersUrl").Value ?? throw new ConfigurationErrorsException();
                }
                
                return _getCountersUrl;
            }
        }

        public string GetNextTicketUrl
        {
            get
            {
                if (string.IsNullOrEmpty(_getNextTicketUrl))
                {
                    _getNextTicketUrl = configuration.GetSection("GetNextTicketUrl").Value ?? throw new ConfigurationErrorsException();
                }
                
                return _getNextTicketUrl;
            }
        }

        public string SetTicketStatusUrl 
        {
            get
            {
                if (string.IsNullOrEmpty(_setTicketStatusUrl))
                {
                    _setTicketStatusUrl = configuration.GetSection("SetTicketStatusUrl").Value ?? throw new ConfigurationErrorsException();
                }
                
                return _setTicketStatusUrl;
            }
        }

        public string PauzaUrl
        {
            get
            {
                if (string.IsNullOrEmpty(_pauzaUrl))
                {
                    _pauzaUrl = configuration.GetSection("PauzaUrl").Value ?? throw new ConfigurationErrorsException();
                }

                return _pauzaUrl;
            }
        }

        public string NotificationDisplayUrl
        {
            get
            {
                if (string.IsNullOrEmpty(_notificationDisplayUrl))
                {
                    _notificationDisplayUrl = configuration.GetSection("NotificationDisplayUrl").Value ?? throw new ConfigurationErrorsException();
                }

                return _notificationDisplayUrl;
            }
        }
    }
}
