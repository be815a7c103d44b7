/*
 * Posts a PID lookup to a remote service and wraps the reply in a Result. GetPids builds a
 * GetPidsRequest from its arguments, serializes it to JSON, posts it to apiUrl plus "/api/pids",
 * and deserializes the response body as a list of Pid. Any exception on that path becomes a failed
 * Result instead of propagating to the caller.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using IxbeLor.Libraries.PidCalculator.Models;
using IxbeLor.Libraries.PidCalculator.Models.Enums;
using IxbeLor.Libraries.PidCalculator.Models.Requests;
using Newtonsoft.Json;

namespace IxbeLor.Libraries.PidCalculator.Clients
{
    /// <summary>
    /// Success carries Pids, and failure carries ErrorCode and ErrorMessage. The parameterless form
    /// leaves IsSuccess false, ErrorCode 0 and Pids an empty list.
    /// </summary>
    public class Result
    {
        public bool IsSuccess { get; set; }
        public int ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
        public List<Pid> Pids { get; set; } = new List<Pid>();

        public Result()
        { }

        public Result(List<Pid> pids)
        {
            IsSuccess = true;
            Pids = pids;
        }

        public Result(int errorCode, string errorMessage)
        {
            IsSuccess = false;
            ErrorCode = errorCode;
            ErrorMessage = errorMessage;
        }
    }

    public class DataStreamClient
    {
        private readonly string apiUrl;

        /// <summary>
        /// apiUrl is the base address, and GetPids appends "/api/pids" to it by string
        /// interpolation.
        /// </summary>
        public DataStreamClient(string apiUrl)
        {
            this.apiUrl = apiUrl;
        }

        public async Task<Result> GetPids(int protocolId, List<int> pids, string linkedId, LinkedIdType idType)
        {
            var result = new Result();
            using (var httpClient = new HttpClient())
            {
                var request = new GetPidsRequest
                {
                    ProtocolId = protocolId,
                    Pids = pids,
                    LinkedId = linkedId,
                    IdType = idType
                };
                var objectJson = JsonConvert.SerializeObject(request);
                var data = new StringContent(objectJson, Encoding.UTF8, "application/json");

                var response = new HttpResponseMessage();
                try
                {
                    response = await httpClient.PostAsync($"{apiUrl}/api/pids", data);
                    // A non-success status makes this throw HttpRequestException, which the catch
                    // below turns into a Result with code -998 and the exception's message.
                    response.EnsureSuccessStatusCode();
                    if (!response.IsSuccessStatusCode)
                    {
                        return new Result(-999, "Failed to retrieve PIDs from DataStream service.");
                    }

                    var content = await response.Content.ReadAsStringAsync();
                    return new Result(JsonConvert.DeserializeObject<List<Pid>>(content));
                }
                catch (Exception ex)
                {
                    return new Result(-998, ex.Message);
                }
            }
        }
    }
}
