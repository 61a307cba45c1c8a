namespace alviVia {
}
