/*
 * Envelope returned by every call in the Refit contract: the typed data, a success flag, numeric
 * error codes and a message.
 */
using System.Collections.Generic;
namespace Valrolin.mylife.Apps.Services.RestCloud.DTO
{
    public class cResponseWrapper<T>
    {
        public T Data { get; set; }
        public bool Succeeded { get; set; }
        public List<int> Errors { get; set; }
        public string Message { get; set; }
    }
}
