; Stand-in for the xr16 C start-up code, not the real one: placeholder lines only.
_start:
	nop	; start-up placeholder
	nop	; the real start-up code calls _main here
