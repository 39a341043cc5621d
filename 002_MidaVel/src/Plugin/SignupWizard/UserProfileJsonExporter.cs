/*
 * Registers a LitJson exporter so that serializing a UserProfile writes only the fields that hold
 * a value. It leaves out empty strings, an unset gender and a birthday made only of dashes. The
 * isInitialized flag keeps the exporter from being registered twice.
 */
using LitJson;

namespace MidaVel.Plugin.SignupWizard
{
	public static class UserProfileJsonExporter
	{
		private static bool isInitialized = false;
		public static void Initialize()
		{
			if(!isInitialized)
			{
				isInitialized = true;
				JsonMapper.RegisterExporter<UserProfile>(ExportUserProfile);
			}
		}

		private static void ExportUserProfile(UserProfile profile, JsonWriter writer)
		{
			writer.WriteObjectStart();

			// split up optional params
			if (!string.IsNullOrEmpty(profile.name) && profile.name != string.Empty)
			{
				writer.WritePropertyName("name");
				writer.Write(profile.name);
			}

			// "--" is what joining three empty date parts with dashes gives, so it counts as
			// unset.
			if (!string.IsNullOrEmpty(profile.birthday) && profile.birthday != "--")
			{
				writer.WritePropertyName("birthday");
				writer.Write(profile.birthday);
			}

			if (profile.gender.HasValue)
			{
				writer.WritePropertyName("gender");
				writer.Write(profile.gender.Value);
			}

			if (!string.IsNullOrEmpty(profile.phone_number))
			{
				writer.WritePropertyName("phone_number");
				writer.Write(profile.phone_number);
			}
			
			if (!string.IsNullOrEmpty(profile.country))
			{
				writer.WritePropertyName("country");
				writer.Write(profile.country);
			}
			
			if (!string.IsNullOrEmpty(profile.zip))
			{
				writer.WritePropertyName("zip");
				writer.Write(profile.zip);
			}

			writer.WriteObjectEnd();
		}
	}
}
