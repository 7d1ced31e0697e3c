using System.Collections.Generic;

namespace TellaDor.Services
{
    public class ContextService : IContextService
    {
        private readonly Dictionary<string, object> _variables = new Dictionary<string, object>();

        public T GetVariableValue<T>(string name)
        {
            object value;
            return _variables.TryGetValue(name, out value) ? (T)value : default(T);
        }
    }
}
