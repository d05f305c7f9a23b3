/*
 * Empty base component; derived components inherit its [Authorize] attribute.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace ChargebeeAdmin.Shared
{
    [Authorize]
    public class AuthorizedBody : ComponentBase
    {
    }
}
