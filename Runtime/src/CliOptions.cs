// The namespace of the command line's options, which code.cs imports; its options are the keys of
// the usage text that CommandRunner reads, and no type is declared here.
namespace RuntimeCli.CliOptions
{
}
