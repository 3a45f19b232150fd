/*
 * Implemented by types whose parameterless instance supplies Json converters; Entry collects them
 * at startup.
 */
using Newtonsoft.Json;

namespace Peldatia.Framework;

public interface INeedJConverters
{
    JsonConverter[] GetJsonConverters();
}
