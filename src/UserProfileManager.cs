// The project's namespace for user profiles; ProfilingButton imports it, no type of it is used yet.
namespace UserProfileManager { }
