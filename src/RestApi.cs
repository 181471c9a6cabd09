/*
 * Sends HTTP requests from a coroutine: each public method picks the verb, and Send adds a Bearer
 * token and a UTF-8 JSON body when given, starts SendAsync and yields once per frame until the
 * task ends. onResult gets true and the body for a 2xx status, false and the numeric status for
 * any other answer, and false with "timeout" or the base exception's message when sending fails.
 * Nothing is sent until the caller runs the returned enumerator, for example with StartCoroutine.
 */
using System;
using System.Collections;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

using UnityEngine.Events;

public static class RestApi
{
    /// <summary>
    /// Shared by every call; a request still waiting after 15 seconds is canceled, which Send
    /// reports as "timeout".
    /// </summary>
    private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };

    public static IEnumerator Post(string url, string token, string jsonBody, UnityAction<bool, string> onResult)
    {
        return Send(HttpMethod.Post, url, token, jsonBody, onResult);
    }

    public static IEnumerator GetWithToken(string url, string token, UnityAction<bool, string> onResult)
    {
        return Send(HttpMethod.Get, url, token, null, onResult);
    }

    public static IEnumerator PutWithToken(string url, string token, string jsonBody, UnityAction<bool, string> onResult)
    {
        return Send(HttpMethod.Put, url, token, jsonBody, onResult);
    }

    private static IEnumerator Send(HttpMethod method, string url, string token, string jsonBody, UnityAction<bool, string> onResult)
    {
        HttpRequestMessage request = new HttpRequestMessage(method, url);
        if (token != null)
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
        if (jsonBody != null)
            request.Content = new StringContent(jsonBody, Encoding.UTF8, "application/json");

        Task<HttpResponseMessage> sending = client.SendAsync(request);
        while (!sending.IsCompleted)
            yield return null;

        if (!sending.IsCompletedSuccessfully)
        {
            onResult?.Invoke(false, sending.IsCanceled ? "timeout" : sending.Exception.GetBaseException().Message);
            yield break;
        }

        using (HttpResponseMessage response = sending.Result)
        {
            // Reading the body through .Result waits in this frame until it has arrived.
            if (response.IsSuccessStatusCode)
                onResult?.Invoke(true, response.Content.ReadAsStringAsync().Result);
            else
                onResult?.Invoke(false, ((int)response.StatusCode).ToString());
        }
    }
}
