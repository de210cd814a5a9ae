/*
 * One row holding only a Text string.
 */
using UnityEngine;

public class TranslationReplaceCsvData : BaseCsvData
{
    public string Text { get; set; }
}
