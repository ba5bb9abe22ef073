/*
 * Contract holding session, device and cart tokens, the token metadata and a CustomerDTO, all
 * settable.
 */
using System;
using QuavoRo.DTO;

namespace QuavoRo.Services
{
    public interface IUserService
    {
        string SessionToken { get; set; }

        string DeviceToken { get; set; }

        int DeviceTokenAppVersion { get; set; }

        string CartToken { get; set; }

        DateTime CartTokenCreatedDate { get; set; }

        CustomerDTO Customer { get; set; }

    }
}
