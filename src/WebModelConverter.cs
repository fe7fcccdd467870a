/*
 * Unpacks JSON replies whose payload sits under data.attributes, returning the attributes of one
 * object or of each item in a list.
 */
using System.Collections.Generic;
using Hope.Common.Protocol;
using Newtonsoft.Json;

public static class WebModelConverter
{
    public static T ConvertToSingle<T>(string str) where T : new()
    {
        var model = JsonConvert.DeserializeObject<SingleJsonData<T>>(str);
        // A null model or missing data yields a fresh new T() instead of null.
        if (model == null)
        {
            return new T();
        }

        if (model.data == null)
        {
            return new T();
        }

        return model.data.attributes;
    }

    public static List<T> ConvertToList<T>(string str)
    {
        var model = JsonConvert.DeserializeObject<ListJsonData<T>>(str);
        var list = new List<T>();
        // A null or data-less reply yields an empty list.
        if (model?.data == null)
        {
            return list;
        }
        foreach (var jsonItem in model.data)
        {
            list.Add(jsonItem.attributes);
        }

        return list;
    }
}
