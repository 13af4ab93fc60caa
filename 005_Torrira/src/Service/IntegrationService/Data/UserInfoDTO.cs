/*
 * Carries user identity, context and credentials; only GetTaskUserInfo fills TaskId, Password,
 * Email and Trusted.
 */
namespace Torrira.Service.IntegrationService.Data
{
	public class UserInfoDTO
	{
		public int TaskId { get; set; }
		public int Id { get; set; }
		public string UserName { get; set; }
		public string Password { get; set; }
		public string Email { get; set; }
		public string Context { get; set; }
		public bool Trusted { get; set; }
	}
}
