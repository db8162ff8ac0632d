; Stand-in for the xr16 C library, not the real one: placeholder lines only.
	.align	2
_lib:
	nop	; library placeholder
