/*
 * Lists the HTTP verbs a request can use: GET, POST or DELETE.
 */
using UnityEngine;

namespace Facebook.Unity
{
    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }
}
