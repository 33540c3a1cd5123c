/*
 * Carries an API user's ID and key, as sent to PostAuth.
 */
using System;
namespace Valrolin.mylife.Apps.Services.RestCloud.DTO
{
    public class cAPIUserDto
    {
        public Guid ID { get; set; }

        public string APIKey { get; set; }
    }
}
