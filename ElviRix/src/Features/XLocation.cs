using System;

namespace ElviRix.Features
{
    /// <summary>
    /// To Submit the location to the Server
    /// </summary>
    public class XLocation
    {

        /// <summary>
        /// Creates a new location with the specified longitude and latitude values.
        /// </summary>
        /// <param name="Longitude">The longitude.</param>
        /// <param name="Latitude">The latitude.</param>
        public XLocation(string Longitude, string Latitude)
        {
            // Null, empty and whitespace-only values are all rejected for either coordinate, with
            // a NullReferenceException rather than an argument exception.
            if (Longitude == null || Latitude == null || Longitude.Trim() == "" || Latitude.Trim() == "")
                throw new NullReferenceException("");
            // Values are stored untrimmed, and the public setters let later assignments bypass
            // this check.
            this.Longitude = Longitude;
            this.Latitude = Latitude;
        }

        /// <summary>
        /// the longitude
        /// </summary>
        public string Longitude { get; set; }

        /// <summary>
        /// the latitude
        /// </summary>
        public string Latitude { get; set; }

        /// <summary>
        /// Sitename
        /// </summary>
        public string SiteName { get; set; }

        /// <summary>
        /// Comments
        /// </summary>
        public string Comments { get; set; }
    }
}
