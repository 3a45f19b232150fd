/*
 * A ScriptableObject asset, created from the Lan/Creat menu, that holds an array of rows shaped
 * like LanguageData's table entries.
 */
using Peldatia.Builder;
using UnityEngine;

namespace Peldatia.Framework;

[CreateAssetMenu(fileName = "Language", menuName = "Lan/Creat")]
public class LanguageDataSc:ScriptableObject {
    public LanguageData.tLanguage[] datas;
}
