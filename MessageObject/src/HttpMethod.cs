/*
 * Defines four HTTP request verbs with explicit integer codes 0 to 3, so their numeric values stay
 * fixed even if the members are reordered.
 */
using Newtonsoft.Json.Linq;

enum HttpMethod
{
    GET =0,
    POST =1,
    PUT =2,
    DELETE= 3,
}
