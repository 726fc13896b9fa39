// DbAccessSettings (IUnitOptions, IServiceFactory, IHubService) is Consumer.Common.Db's, the class
// that 019, 022 and 027 construct and pass in; 002's own copy is kept out of the build.
global using Consumer.Common.Db;
