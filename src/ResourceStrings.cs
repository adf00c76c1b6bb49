namespace edLib
{
    /// <summary>
    /// Ids of the texts in the string table (Strings.xaml); GetResourceString looks them up by name.
    /// </summary>
    public enum ResourceStrings
    {
        textWarnSingleDelete,
        textWarnMultiDelete,
        textDeleteMultiAttachments,
        textDeleteSingleAttachment,
        textOverwritePrompt,
        textExtractFailed,
        text3Dexperror1,
        text3Dexperror2,
        text3Dexperror3,
        text3Dexperror4,
        text3Dexperror5,
        text3Dexperror6,
        text3Dexperror7,
        text3Dexperror9,
        text3Dexperror10,
        text3Dexpsuccess1,
        text3DDelete1,
        text3DDelete2,
        text3Dsave3,
        text3Dsave4,
        text3Dsave5,
        text3Dexplogoff,
        text3DexpDBerr
    }
}
