using System.Collections.Generic;

namespace Hope.Common.Protocol
{
    /// <summary>
    /// A config read from the config API.
    /// </summary>
    public class AnnouncementObject
    {
        public string title;
        public string content;
    }

    /// <summary>
    /// The web API's single-item answer: {"data":{"attributes":{...}}}.
    /// </summary>
    public class SingleJsonData<T>
    {
        public JsonItem<T> data;
    }

    /// <summary>
    /// The web API's list answer: {"data":[{"attributes":{...}}]}.
    /// </summary>
    public class ListJsonData<T>
    {
        public List<JsonItem<T>> data;
    }

    public class JsonItem<T>
    {
        public string type;
        public string id;
        public T attributes;
    }

    /// <summary>
    /// The web API's 422 answer: every detail is a message for the player.
    /// </summary>
    public class Error422Response
    {
        public class Error
        {
            public string code;
            public List<string> detail;
        }

        public List<Error> errors;
    }

    public class HttpErrorResponse
    {
        public class Error
        {
            public string code;
        }

        public List<Error> errors;
    }
}
