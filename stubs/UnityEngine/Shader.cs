// Stand-in for Unity's UnityEngine.Shader (engine not available here): one instance per name.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        public static Shader Find(string name)
        {
            if (!shaders.TryGetValue(name, out Shader shader))
            {
                shaders[name] = shader = new Shader { name = name };
            }
            return shader;
        }
    }
}
