/*
 * Makes LitJson write floats as doubles and read JSON doubles into float and ints into long
 * fields, once this class is first used.
 */
using System;
using LitJson;

public static class LitJsonExtention
{
    static LitJsonExtention()
    {
        JsonMapper.RegisterExporter<float>((obj, writer) => writer.Write(System.Convert.ToDouble(obj)));
        JsonMapper.RegisterImporter<double, float>(input => System.Convert.ToSingle(input));
        JsonMapper.RegisterImporter<int, long>(input => System.Convert.ToInt64(input));
    }
}
