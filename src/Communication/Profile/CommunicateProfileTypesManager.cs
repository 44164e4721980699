/*
 * Specializes the generic type manager for AbstractCommunicationProfile, passing its own type as
 * the first argument.
 */
namespace Zenteto.CommonModelLibrary.Communication.Profile
{
    using Zenteto.CommonModelLibrary.Common;

    public sealed class CommunicateProfileTypesManager : UserClazzTypeManager<CommunicateProfileTypesManager, AbstractCommunicationProfile>
    {
        /// <summary>
        /// Private, so code outside this class cannot create instances with new.
        /// </summary>
        private CommunicateProfileTypesManager()
        {
        }
    }
}
