namespace EvvaTo.Compilers.VTB {
}
